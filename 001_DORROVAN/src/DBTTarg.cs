/*
 * One target of a design through targets: a position, pitch and azimuth specifications (radians)
 * and whether the product starts here.
 */
namespace DORROVAN {
	public struct DBTTarg {
		public DBTTarg(Vec3 pos, DBTAng pitch, DBTAng azi, bool isStartProd) {
			Pos = pos;
			Pitch = pitch;
			Azi = azi;
			IsStartProd = isStartProd;
		}

		public Vec3 Pos { get; }

		public DBTAng Pitch { get; }

		public DBTAng Azi { get; }

		public bool IsStartProd { get; }

		public DBTAng Ang(AngType type) {
			switch (type) {
				case AngType.Pitch: return Pitch;
				case AngType.Azi: return Azi;
				default: throw new DORROVANException("DBTTarg.Ang: Invalid angle type");
			}
		}
	}
}
