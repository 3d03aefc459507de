/*
 * Entry requirement of a bore: the allowed entry pitch range in radians (downward is negative).
 */
namespace DORROVAN {
	public class EntryExitReqs {
		public EntryExitReqs(NumRg rgPitchEntr) {
			if (rgPitchEntr.IsEmpty) throw new DORROVANException("EntryExitReqs.EntryExitReqs: Range is empty");
			RgPitchEntr = rgPitchEntr;
		}

		public NumRg RgPitchEntr { get; }
	}
}
