/*
 * Holds the bore radius for the rod and, optionally, for the product, using NaN to mean no product
 * radius. The one-argument constructor leaves the product unset, so Prod and FromPart for the
 * product throw. The two-argument constructor requires the product radius to be at least the rod
 * radius.
 */
namespace DORROVAN {
	public struct BoreRadii {
		/// <summary>
		/// Constructor where the radii of the rod and the product are the same
		/// </summary>
		public BoreRadii(double rod) {
			if (rod < 0) throw new DORROVANException("BoreRadii.BoreRadii: Invalid rod radius");
			Rod = rod;
			// NaN is the marker that CkProd tests for. A default-constructed value has 0 here
			// instead, so it reports a product radius of 0.
			ProdBase = double.NaN;
		}

		/// <summary>
		/// Constructor with radii specified
		/// </summary>
		public BoreRadii(double rod, double prod) {
			if (rod < 0) throw new DORROVANException("BoreRadii.BoreRadii: Invalid rod radius");
			// Example: rod 0.05 with product 0.04 is rejected, while rod 0.05 with product 0.05 is
			// accepted.
			if ((prod < rod) || double.IsNaN(prod)) throw new DORROVANException("BoreRadii.BoreRadii: Invalid product radius");

			Rod = rod;
			ProdBase = prod;
		}


		/// <summary>
		/// Gets the bore radius of the rod
		/// </summary>
		public double Rod { get; }

		/// <summary>
		/// Gets the bore radius of the product, or NaN if not specified
		/// </summary>
		private double ProdBase { get; }

		/// <summary>
		/// Gets a value indicating whether the bore radius of the product is specified
		/// </summary>
		public bool CkProd => !double.IsNaN(ProdBase);

		/// <summary>
		/// Gets the bore radius of the product
		/// </summary>
		public double Prod {
			get {
				if (!CkProd) throw new DORROVANException("BoreRadii.Prod: No product specified");
				return ProdBase;
			}
		}


		/// <summary>
		/// Obtains the radius of a given bore part
		/// </summary>
		/// <param name="part">
		/// <value>Rod</value>
		/// <value>Prod</value>
		/// </param>
		public double FromPart(BorePart part) => (part == BorePart.Rod) ? Rod : Prod;
	}
}
