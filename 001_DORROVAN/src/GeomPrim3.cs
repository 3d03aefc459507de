/*
 * Base of the bore path primitives (line, circular arc, compound arc). The "Past" members extend
 * a primitive straight along its end tangents, for a last rod that sticks out past the bore end.
 */
using System;

namespace DORROVAN {
	public abstract class GeomPrim3 {
		/// <summary>
		/// Slack for the 'along' checks: values up to 1E-4 outside [0, Len] count as on the
		/// primitive, so along = -0.00005 is accepted.
		/// </summary>
		protected const double Tol = 1E-4;

		protected GeomPrim3(int idxPrim, int idxSeg) {
			IdxPrim = idxPrim;
			IdxSeg = idxSeg;
		}

		public int IdxPrim { get; }

		public int IdxSeg { get; }

		public abstract double Len { get; }

		public abstract PosTan3 PosTanStart { get; }

		public abstract PosTan3 PosTanEnd { get; }

		public abstract PosTan3 PosTanAt(double along);

		public abstract NumRg RgY();

		public abstract NumRg RgY(double alongStart, double alongEnd);

		public abstract double BendRadiusAt(double along);

		public abstract double BendRadiusOver(double alongStart, double alongEnd);

		public abstract PosTan3 PosTanNear(Vec3 pos);

		public abstract bool IsXY { get; }

		/// <summary>
		/// Only the range is checked, so alongStart may exceed alongEnd without throwing.
		/// </summary>
		protected void CkThrowAlong(double alongStart, double alongEnd) {
			if (DORROVANMath.Outside(alongStart, 0, Len, Tol) || DORROVANMath.Outside(alongEnd, 0, Len, Tol)) throw new DORROVANException("GeomPrim3.CkThrowAlong: Invalid 'along' length");
		}

		public PosTan3 PosTanPast(double along) {
			// Before the start, the point moves back along the start tangent: along = -2 gives the
			// start position plus the tangent times -2.
			if (along < 0) return new PosTan3(PosTanStart.Pos + PosTanStart.Tan * along, PosTanStart.Tan);
			if (along > Len) return new PosTan3(PosTanEnd.Pos + PosTanEnd.Tan * (along - Len), PosTanEnd.Tan);
			return PosTanAt(along);
		}

		public double BendRadiusAtPast(double along) => DORROVANMath.Inside(along, 0, Len, Tol) ? BendRadiusAt(along) : double.PositiveInfinity;

		/// <summary>
		/// Clamping keeps only the part of the interval that lies on the primitive. An interval
		/// wholly outside it lies on the straight extension and so has infinite radius: -5 to -1
		/// clamps to 0 and -1, where start &gt; end.
		/// </summary>
		public double BendRadiusOverPast(double alongStart, double alongEnd) {
			alongStart = Math.Max(alongStart, 0);
			alongEnd = Math.Min(alongEnd, Len);
			return (alongStart > alongEnd) ? double.PositiveInfinity : BendRadiusOver(alongStart, alongEnd);
		}

		/// <summary>
		/// An infinite radius gives a curvature of 0.
		/// </summary>
		public double CurvEnd() => 1 / BendRadiusAt(Len);
	}
}
