/*
 * Gathers every requirement for one bore. Bend requirements are mandatory and checked for null.
 * Entry-exit, avoidance and cover requirements are optional and stay null when not given, so
 * consumers need to check them for null before use.
 */
namespace DORROVAN {
	/// <summary>
	/// Requirement specifications for a bore
	/// </summary>
	public class BoreReqs {
		/// <summary>
		/// Constructor
		/// </summary>
		public BoreReqs(BendReqs bend, EntryExitReqs entryExit = null, AvoidReqs avoid = null, CoverReqs cover = null) {
			if (bend == null) throw new DORROVANException("Bend requirements not set");

			Bend = bend;
			EntryExit = entryExit;
			Avoid = avoid;
			Cover = cover;
		}

		/// <summary>
		/// Gets the bend requirements
		/// </summary>
		public BendReqs Bend { get; }

		/// <summary>
		/// Gets the entry and exit requirements, or null if none specified
		/// </summary>
		public EntryExitReqs EntryExit { get; }

		/// <summary>
		/// Gets the avoidance requirements, or null if none specified
		/// </summary>
		public AvoidReqs Avoid { get; }

		/// <summary>
		/// Gets the surface coverage requirements, or null if none specified
		/// </summary>
		public CoverReqs Cover { get; }
	}
}
