/*
 * Holds the bend radius specification for the rod and, optionally, one for the product, and
 * returns the one that applies to a given part of the bore. The product spec is kept as a nullable
 * value. Asking for it when only the rod spec was given throws instead of returning a default
 * spec.
 */
namespace DORROVAN {
	public class BendReqs {
		/// <summary>
		/// Constructor for bend requirements with rod only
		/// </summary>
		public BendReqs(BendSpec specRod) {
			SpecRod = specRod;
			specProdStored = null;
		}

		/// <summary>
		/// Constructor for bend requirements with rod and product
		/// </summary>
		public BendReqs(BendSpec specRod, BendSpec specProd) {
			SpecRod = specRod;
			specProdStored = specProd;
		}


		/// <summary>
		/// Gets the bend specification for the rod
		/// </summary>
		public BendSpec SpecRod { get; }


		/// <summary>
		/// Gets the product bend specification internal base value
		/// </summary>
		private BendSpec? SpecProdBase => specProdStored;
		/// <summary>
		/// Null only when the rod-only constructor was used, and never changed after construction.
		/// </summary>
		private readonly BendSpec? specProdStored;

		/// <summary>
		/// Gets a value stating whether a product bend specification has been stored
		/// </summary>
		public bool CkProd => SpecProdBase != null;

		/// <summary>
		/// Gets the bend specification for the product
		/// </summary>
		public BendSpec SpecProd {
			get {
				if (SpecProdBase == null) throw new DORROVANException("BendReqs.SpecProd: No product specified");
				return SpecProdBase.Value;
			}
		}


		/// <summary>
		/// Gets the bend specification for the part of the bore
		/// </summary>
		public BendSpec Spec(BorePart part) {
			if (part == BorePart.Rod) return SpecRod;
			// Any part other than the rod is treated as product, so this throws when CkProd is
			// false.
			return SpecProd;
		}
	}
}
