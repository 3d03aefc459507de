/*
 * Stores the finished shape of a designed bore as a chain of primitives, together with per-segment
 * positions, tangents and path lengths, all copied into immutable lists. Two internal constructors
 * serve the two design types, and only the DBT one keeps interpolation positions. The
 * nearest-point query asks every primitive for its own nearest point and keeps the closest. Dist
 * and the XY test are both built from the primitive list alone.
 */
using System.Collections.Generic;
using System.Collections.Immutable;


namespace DORROVAN {
	/// <summary>
	/// Geometric data for a bore that has been designed
	/// </summary>
	public class BoreGeom {
		/// <summary>
		/// DBS constructor
		/// </summary>
		internal BoreGeom(IReadOnlyList<GeomPrim3> prims,
			int idxStartProd, IReadOnlyList<PosTan3> posTansSeg, List<double> alongsSeg) {
			// Both constructors enforce the same rules. -1 is allowed and means there is no
			// product part; otherwise the index must name an existing primitive. Each segment
			// position-tangent must pair with exactly one path length.
			if ((idxStartProd < -1) || (idxStartProd >= prims.Count)) throw new DORROVANException("BoreGeom: Invalid product start");
			if (alongsSeg.Count != posTansSeg.Count) throw new DORROVANException("BoreGeom: Segment data mismatch");

			TypeDesign = DesignType.DBS;
			Prims = prims.ToImmutableList();
			IdxStartProd = idxStartProd;
			PosTansSeg = posTansSeg.ToImmutableList();
			LensAlongSeg = alongsSeg.ToImmutableList();
			// Null marks a DBS geometry, so readers of PosiDBTInterp need to check TypeDesign
			// first.
			PosiDBTInterp = null;
		}

		/// <summary>
		/// DBT constructor
		/// </summary>
		internal BoreGeom(IReadOnlyList<GeomPrim3> prims, int idxStartProd,
			IReadOnlyList<PosTan3> posTansSeg, IReadOnlyList<double> alongsSeg,
			IReadOnlyList<Vec3> posiDBTInterp) {
			if ((idxStartProd < -1) || (idxStartProd >= prims.Count)) throw new DORROVANException("BoreGeom: Invalid product start");
			if (alongsSeg.Count != posTansSeg.Count) throw new DORROVANException("BoreGeom: Segment data mismatch");

			TypeDesign = DesignType.DBT;
			Prims = prims.ToImmutableList();
			IdxStartProd = idxStartProd;
			PosTansSeg = posTansSeg.ToImmutableList();
			LensAlongSeg = alongsSeg.ToImmutableList();
			PosiDBTInterp = posiDBTInterp.ToImmutableList();
		}

		/// <summary>
		/// Gets the type of design this bore came from
		/// </summary>
		public DesignType TypeDesign { get; }

		/// <summary>
		/// Gets the primitive shapes that make up the complete bore
		/// </summary>
		public ImmutableList<GeomPrim3> Prims { get; }

		/// <summary>
		/// Gets the index of the primitive where the product part starts
		/// </summary>
		/// <remarks>A value of -1 indicates that no product exists</remarks>
		public int IdxStartProd { get; }

		/// <summary>
		/// Gets the individual segment positions and tangents of the bore
		/// </summary>
		public ImmutableList<PosTan3> PosTansSeg { get; }

		/// <summary>
		/// Gets the individual segment path lengths of the bore
		/// </summary>
		public ImmutableList<double> LensAlongSeg { get; }


		/// <summary>
		/// Calculates the distance between the given position and the bore
		/// </summary>
		public double Dist(Vec3 pos) => (pos - PosTanNear(pos).Pos).Mag();

		/// <summary>
		/// Calculates the position and tangent on the bore nearest to the given position
		/// </summary>
		public PosTan3 PosTanNear(Vec3 pos) {
			// Linear scan over every primitive. Because the comparison is strict, ties keep the
			// earlier primitive.
			PosTan3 posTanNear = default(PosTan3);
			double distNear = double.PositiveInfinity;

			foreach (GeomPrim3 prim in Prims) {
				PosTan3 posTanCand = prim.PosTanNear(pos);
				double distCand = (pos - posTanCand.Pos).Mag();
				if (distCand < distNear) {
					posTanNear = posTanCand;
					distNear = distCand;
				}
			}

			// The distance stays infinite when there are no primitives or every candidate distance
			// was NaN or infinite, so the default starting value is never returned.
			if (!DORROVANMath.IsFinite(distNear)) throw new DORROVANException("BoreGeom.PosTanNear: Cannot find nearest point");

			return posTanNear;
		}

		/// <summary>
		/// Gets a value indicating whether all points of this bore lie in the XY plane
		/// </summary>
		public bool IsXY {
			get {
				// An empty primitive list counts as lying in the XY plane.
				foreach (var prim in Prims) {
					if (!prim.IsXY) return false;
				}

				return true;
			}
		}

		/// <summary>
		///  Gets the interpolation positions, used for DBT only
		/// </summary>
		public ImmutableList<Vec3> PosiDBTInterp { get; }
	}
}
