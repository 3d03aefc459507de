/*
 * Entry requirement of a bore: the allowed entry pitch range in radians (downward is negative).
 */
namespace DORROVAN {
	public class EntryExitReqs {
		public EntryExitReqs(NumRg rgPitchEntr) {
			RgPitchEntr = rgPitchEntr;
		}

		public NumRg RgPitchEntr { get; }
	}
}
