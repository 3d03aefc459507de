/*
 * Bundles the hazards a bore must clear with the bore radii used to measure that clearance. The
 * hazard list is copied into an immutable list when the object is built, so it cannot change
 * afterwards.
 */
using System.Collections.Generic;
using System.Collections.Immutable;


namespace DORROVAN {
	public class AvoidReqs {
		/// <summary>
		/// Bore avoidance specification 
		/// </summary>
		public AvoidReqs(IReadOnlyList<Hazard> hazs, BoreRadii radiiBore) {
			// A null list fails here. An empty list is accepted and means there are no hazards, so
			// collision checks then return an empty result.
			if (hazs == null) throw new DORROVANException("AvoidReqs.AvoidReqs: Hazard list not set");
			Hazards = hazs.ToImmutableList();
			RadiiBore = radiiBore;
		}

		/// <summary>
		/// Gets the list of hazards to be avoided by the bore
		/// </summary>
		public ImmutableList<Hazard> Hazards { get; }

		/// <summary>
		/// Gets the radii of the parts of the bore (rod and product)
		/// </summary>
		public BoreRadii RadiiBore { get; }
	}
}
