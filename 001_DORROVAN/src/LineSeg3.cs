/*
 * Straight path primitive: a start position-tangent and a length. Its bend radius is infinite.
 */
using System;

namespace DORROVAN {
	public class LineSeg3 : GeomPrim3 {
		// Coincident points throw from the zero tangent.
		public LineSeg3(int idxPrim, int idxSeg, Vec3 posStart, Vec3 posEnd)
			: this(idxPrim, idxSeg, new PosTan3(posStart, posEnd - posStart), (posEnd - posStart).Mag()) { }

		public LineSeg3(int idxPrim, int idxSeg, PosTan3 posTanStart, double len) : base(idxPrim, idxSeg) {
			// Rejects NaN, infinite and near-zero lengths: any len at or below Tol (1E-4) throws,
			// so every segment has a length above the tolerance.
			if (!DORROVANMath.IsFinite(len) || DORROVANMath.LessEqual(len, 0, Tol)) throw new DORROVANException("LineSeg3.LineSeg3: Invalid length");
			PosTanStart = posTanStart;
			Len = len;
			// Computed once here, and the tangent is the same at both ends.
			PosTanEnd = new PosTan3(posTanStart.Pos + posTanStart.Tan * len, posTanStart.Tan);
		}

		public override double Len { get; }

		public override PosTan3 PosTanStart { get; }

		public override PosTan3 PosTanEnd { get; }

		public override PosTan3 PosTanAt(double along) {
			// Values within Tol of either end return the stored end exactly, so along = Len + 5E-5
			// passes instead of failing the range test below.
			if (DORROVANMath.Approx(along, 0, Tol)) return PosTanStart;
			if (DORROVANMath.Approx(along, Len, Tol)) return PosTanEnd;
			if ((along < 0) || (along > Len)) throw new DORROVANException("LineSeg3.PosTanAt: Invalid 'along' length");
			return new PosTan3(PosTanStart.Pos + PosTanStart.Tan * along, PosTanStart.Tan);
		}

		public override NumRg RgY() => RgY(0, Len);

		/// <summary>
		/// Y varies linearly along a line, so the two end values bound it; FromUnord orders them
		/// for a descending segment.
		/// </summary>
		public override NumRg RgY(double alongStart, double alongEnd) => NumRg.FromUnord(PosTanAt(alongStart).Pos.Y, PosTanAt(alongEnd).Pos.Y);

		/// <summary>
		/// The radius is infinite for any along in range, yet an along out of range still throws.
		/// </summary>
		public override double BendRadiusAt(double along) {
			CkThrowAlong(along, along);
			return double.PositiveInfinity;
		}

		public override double BendRadiusOver(double alongStart, double alongEnd) {
			CkThrowAlong(alongStart, alongEnd);
			return double.PositiveInfinity;
		}

		// Nearest point on the segment: the projection onto the line, held within the ends.
		public override PosTan3 PosTanNear(Vec3 pos) => PosTanAt(Math.Max(0, Math.Min(Len, (pos - PosTanStart.Pos).Dot(PosTanStart.Tan))));

		/// <summary>
		/// A line lies in the XY plane exactly when both of its ends have Z within Tol of 0.
		/// </summary>
		public override bool IsXY => DORROVANMath.Approx(PosTanStart.Pos.Z, 0, Tol) && DORROVANMath.Approx(PosTanEnd.Pos.Z, 0, Tol);
	}
}
