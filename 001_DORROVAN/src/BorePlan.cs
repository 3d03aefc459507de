/*
 * Turns a designed bore geometry into a plan that can be queried by distance along the path. The
 * constructor walks the primitives once: it checks that each starts where the previous one ended
 * and sums their lengths into Len and the product start distance. Later queries rely on that
 * cumulative layout. Position lookup, part lookup and rod planning all walk the primitives in
 * order, adding or subtracting lengths. Collisions pairs every primitive with every hazard and
 * keeps the worst clearance breach for each hazard.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;


namespace DORROVAN {
	/// <summary>
	/// Planned geometric data about a bore
	/// </summary>
	public class BorePlan {
		/// <summary>
		/// Constructor for a bore with only a rod part
		/// </summary>
		public BorePlan(BoreGeom geom) {
			if (geom.Prims.Count < 1) throw new DORROVANException("BorePlan.BorePlan: No primitives specified");
			Prims = geom.Prims;
			IdxStartProd = geom.IdxStartProd;
			// A product starting at the first primitive starts at distance 0. For -1 the value
			// stays NaN, and for any later index the loop below overwrites it.
			AlongStartProd = (IdxStartProd == 0) ? 0 : double.NaN;

			// Find bore length and check primitive continuity
			double alongPrim = Prims[0].Len;
			// At the top of each pass, alongPrim is the summed length of primitives 0 to i-1,
			// which is exactly where primitive i begins.
			for (int i = 1; i < Prims.Count; ++i) {
				if (i == IdxStartProd) AlongStartProd = alongPrim;
				var prevPrim = Prims[i - 1];
				var prim = Prims[i];
				var prevPosTanEnd = prevPrim.PosTanEnd;
				var posTanStart = prim.PosTanStart;
				// Neighbours must join within 0.0002. A larger gap or kink rejects the whole
				// geometry, which keeps the length sums meaningful as distances along one
				// continuous path.
				double tol = 0.0002;
				if (!prevPosTanEnd.Approx(posTanStart, tol)) throw new DORROVANException("BorePlan.BorePlan: Primitive fails to connect to neighbor");
				alongPrim += prim.Len;
			}
			Len = alongPrim;
		}


		/// <summary>
		/// Gets the collection of planned primitive shapes of this bore
		/// </summary>
		public IReadOnlyList<GeomPrim3> Prims { get; }

		/// <summary>
		/// Gets a value indicating that a product part of the bore exists
		/// </summary>
		public bool CkProd => IdxStartProd != -1;

		/// <summary>
		/// Gets the index of the primitive in which the product part starts
		/// </summary>
		/// <remarks>A value of -1 indicates that no product exists</remarks>
		public int IdxStartProd { get; }

		/// <summary>
		/// Gets the end part from the index of the given primitive
		/// </summary>
		public BorePart PartFromIdxPrim(int idxPrim) {
			if (!CkProd) return BorePart.Rod;
			// Primitives from the product start onward belong to the product, and everything
			// before it belongs to the rod.
			return (idxPrim >= IdxStartProd) ? BorePart.Prod : BorePart.Rod;
		}

		/// <summary>
		/// Gets the along parameter of the start of the product part
		/// </summary>
		public double AlongStartProd { get; }

		/// <summary>
		/// Gets the end part from the along position
		/// </summary>
		public BorePart PartAt(double along) {
			if (!CkProd) return BorePart.Rod;
			// A distance exactly equal to AlongStartProd counts as product.
			return along < AlongStartProd ? BorePart.Rod : BorePart.Prod;
		}

		/// <summary>
		/// Gets the pitch of the entrance (could be of the product if no rod part exists)
		/// </summary>
		public double PitchEntr {
			get {
				if (Prims.Count < 1) throw new DORROVANException("BorePlan.PitchEntr: No primitives stored");
				return Prims[0].PosTanStart.Tan.Pitch;
			}
		}

		/// <summary>
		/// Calculates the position and tangent at a given along distance
		/// </summary>
		/// <param name="along">0 &lt;= along &lt;= Len</param>
		public PosTan3 PosTanAt(double along) {
			// Distances up to 0.0001 outside [0, Len] are accepted to absorb rounding in the
			// summed lengths.
			if (DORROVANMath.Less(along, 0, 0.0001) || DORROVANMath.Greater(along, Len, 0.0001)) throw new DORROVANException("BorePlan.PosTanAt: Invalid 'along' length");

			// Subtracts each primitive's length until the remainder fits. Example: with lengths 10
			// and 20 and along 15, 15 exceeds 10, so a remainder of 5 is looked up in the second
			// primitive. A distance exactly at a join returns the end of the earlier primitive.
			double alongRem = along;
			foreach (var prim in Prims) {
				if (DORROVANMath.LessEqual(alongRem, prim.Len, 0.0001)) return prim.PosTanAt(alongRem);
				alongRem -= prim.Len;
			}

			throw new DORROVANException("BorePlan.PosTanAt: 'Along' primitive not found");
		}

		/// <summary>
		/// Gets total path length of the bore
		/// </summary>
		public double Len { get; }

		/// <summary>
		/// Gets collision data for avoid requirements
		/// </summary>
		public List<Collision> Collisions(AvoidReqs reqs) {
			// One slot per hazard, initially null, so results stay indexed like reqs.Hazards while
			// all primitives are scanned.
			var collsMin = new List<Collision>(new Collision[reqs.Hazards.Count]);

			// Find collision of minimum clearance for each hazard
			for (int idxPrim = 0; idxPrim < Prims.Count; idxPrim++) {
				var prim = Prims[idxPrim];
				for (int idxHaz = 0; idxHaz < reqs.Hazards.Count; idxHaz++) {
					var haz = reqs.Hazards[idxHaz];
					// Each primitive is checked with the radius of the part it belongs to. Product
					// primitives therefore need a product radius in RadiiBore, or FromPart throws.
					var part = PartFromIdxPrim(idxPrim);
					var dataClear = haz.Clear(prim, reqs.RadiiBore.FromPart(part), 0.001);
					if (dataClear != null) {
						double clear = dataClear.Value.Clear;
						// A null clearance result is skipped. A clearance equal to the hazard's
						// minimum is not a collision.
						if (clear < haz.ClearMin) {
							Collision coll = collsMin[idxHaz];
							// Keeps the smallest clearance seen for this hazard across all
							// primitives. A later equal value does not replace the earlier one.
							if ((coll == null) || (clear < coll.DataClear.Clear)) {
								collsMin[idxHaz] = new Collision(haz, dataClear.Value);
							}
						}
					}
				}
			}

			// Strip out null collisions
			var collsOut = new List<Collision>();
			// Output follows hazard order, and hazards that were never breached are left out.
			foreach (var coll in collsMin) {
				if (coll != null) collsOut.Add(coll);
			}

			return collsOut;
		}

		/// <summary>
		/// Determines specifications for each kerf of a rod
		/// </summary>
		/// <param name="lenRod">Length of each rod</param>
		public RodPlan PlanRod(double lenRod) => PlanRod(lenRod, lenRod);

		/// <summary>
		/// Determines specifications for each kerf of a rod when the first rod has a separate length
		/// </summary>
		/// <param name="lenRodFirst">Length of the first rod</param>
		/// <param name="lenRodAfter">Length of the successive rods</param>
		public RodPlan PlanRod(double lenRodFirst, double lenRodAfter) {
			// Lengths at or below 0.0001 are rejected. The loop below advances only by
			// lenRodAfter, so a zero length would never reach the end of the bore.
			if ((lenRodFirst <= 0.0001) || (lenRodAfter <= 0.0001)) throw new DORROVANException("BorePlan.PlanRod: Invalid rod length");

			// rodPts receives one point at the bore start, one per rod joint that falls inside the
			// bore, and one final point for the last rod's far end.
			var rodPts = new List<RodPt>();
			double alongRodBase = 0;
			double alongRodEnd = lenRodFirst;
			int idxPrim = 0;
			if (Prims.Count < 1) throw new DORROVANException("BorePlan.PlanRod: No primitives stored");
			var prim = Prims[idxPrim];
			double alongPrimBase = 0;
			double alongPrimEnd = prim.Len;
			// Carries the bend radius found on the part of the current rod that lay in primitives
			// already passed. This lets a rod spanning a join report the tighter of both sides.
			double bendRadiusEntr = double.PositiveInfinity;
			// The first point has an infinite mid-rod bend radius because no rod lies behind it.
			rodPts.Add(new RodPt(idxPrim, prim.IdxSeg, prim.PosTanAt(0),
				prim.BendRadiusAt(0), double.PositiveInfinity));
			for (;;) {
				// These convert the rod's end and start from bore distance to distance inside the
				// current primitive. The start is negative when the rod began in an earlier
				// primitive.
				double alongAtEnd = alongRodEnd - alongPrimBase;
				double alongRodBaseInPrim = alongRodBase - alongPrimBase;

				// Check to see whether the end of the rod is within this primitive
				if (DORROVANMath.Less(alongRodEnd, alongPrimEnd, 0.0001)) { // Rod end is in this prim
					// Look back for change in bend radius through middle of rod
					double bendRadiusMid = prim.BendRadiusOverPast(alongRodBaseInPrim, alongAtEnd);
					// Merges in the radius from the rod's earlier primitives, then resets the
					// carry so the next rod starts fresh.
					bendRadiusMid = Math.Min(bendRadiusMid, bendRadiusEntr);
					bendRadiusEntr = double.PositiveInfinity;

					rodPts.Add(new RodPt(idxPrim, prim.IdxSeg, prim.PosTanAt(alongAtEnd),
						prim.BendRadiusAt(alongAtEnd), bendRadiusMid));

					// Example: with a first rod of 3 and later rods of 10, joints fall at 3, 13,
					// 23 and so on.
					alongRodBase = alongRodEnd;
					alongRodEnd += lenRodAfter;
				} else { // Rod end is beyond this prim
					// Records the bend over the rod's remaining length in this primitive before
					// moving to the next one.
					bendRadiusEntr = Math.Min(bendRadiusEntr, prim.BendRadiusOverPast(alongRodBaseInPrim, prim.Len));
					// When the primitives run out, the loop ends with alongRodEnd at or past the
					// bore end.
					if (idxPrim + 1 >= Prims.Count) break;
					prim = Prims[++idxPrim];
					alongPrimBase = alongPrimEnd;
					alongPrimEnd += prim.Len;
				}
			}

			// Add last primitive
			double alongAtEndLast = alongRodEnd - alongPrimBase;
			rodPts.Add(new RodPt(idxPrim, prim.IdxSeg, prim.PosTanPast(alongAtEndLast),
				prim.BendRadiusAtPast(alongAtEndLast), bendRadiusEntr));

			return new RodPlan(lenRodFirst, lenRodAfter, rodPts);
		}
	}
}
