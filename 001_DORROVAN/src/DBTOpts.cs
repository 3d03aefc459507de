/*
 * Rules of the DBT designer. The default value uses the original rule everywhere.
 */
namespace DORROVAN {
	public struct DBTOpts {
		public static DBTOpts Make(DBTOutTanRule ruleTanEntr, DBTOutTanRule ruleTanExit, DBTInTanRule ruleTanIn, DBTBiarcRule ruleBiarc) {
			return new DBTOpts { RuleTanEntr = ruleTanEntr, RuleTanExit = ruleTanExit, RuleTanIn = ruleTanIn, RuleBiarc = ruleBiarc };
		}

		public DBTOutTanRule RuleTanEntr { get; private set; }

		public DBTOutTanRule RuleTanExit { get; private set; }

		public DBTInTanRule RuleTanIn { get; private set; }

		public DBTBiarcRule RuleBiarc { get; private set; }
	}
}
