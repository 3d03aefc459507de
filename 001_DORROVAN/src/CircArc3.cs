/*
 * Models a circular arc in 3D, defined by a start point, a center, a plane normal and a signed
 * included angle. It answers the primitive queries the bore code relies on: position and tangent
 * by path distance, nearest point, bend radius, Y range and whether it lies in the XY plane. The
 * constructor derives the radius, length and both end position-tangents once, and the queries
 * build on those stored values. The sign of the angle sets the direction of travel about the
 * normal, and several methods multiply by that sign so a negative angle runs the same circle the
 * other way.
 */
using System;
using System.Collections.Generic;


namespace DORROVAN {
	/// <summary>
	/// 3D circular arc
	/// </summary>
	public class CircArc3 : GeomPrim3 {
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="posStart">Starting position</param>
		/// <param name="ctr">Arc center position</param>
		/// <param name="norm">Normal to the circle plane</param>
		/// <param name="ang">Included angle</param>
		public CircArc3(int idxPrim, int idxSeg, Vec3 posStart, Vec3 ctr, Vec3 norm, double ang) : base(idxPrim, idxSeg) {
			// The angle must stay more than Tol inside (-2pi, 2pi), so a full circle or more is
			// rejected.
			if (DORROVANMath.LessEqual(ang, -DORROVANMath.TwoPi, Tol) || DORROVANMath.GreaterEqual(ang, DORROVANMath.TwoPi, Tol)) throw new DORROVANException("CircArc3.CircArc3: Invalid angle");
			if (norm.IsZero(Tol)) throw new DORROVANException("CircArc3.CircArc3: Zero normal");

			var vecStartToCtr = ctr - posStart;
			// The center must lie in the plane through the start that is perpendicular to the
			// normal, tested as a right angle between the normal and the start-to-center vector.
			if (!DORROVANMath.Approx(norm.AngTo(vecStartToCtr), DORROVANMath.HalfPi, Tol)) throw new DORROVANException("CircArc3.CircArc3: Start point not in circle plane");

			Ctr = ctr;
			// The normal is stored as a unit vector, but vecStartToCtr keeps its length, which
			// becomes the radius below.
			Norm = norm.ToUnit();
			Ang = ang;

			// A zero angle gives a sign of 0, which makes both tangents zero vectors and the
			// length 0.
			double sang = DORROVANMath.SignNaN(ang);

			// Calculate start position and tangent
			var tanStart = (vecStartToCtr.Cross(Norm).ToUnit()) * sang;
			PosTanStart = new PosTan3(posStart, tanStart);

			Radius = vecStartToCtr.Mag();
			// Example: radius 50 with angle -0.5 gives length 25.
			Len = Radius * Math.Abs(ang);

			// Calculate end position and tangent
			var vecRotAtEnd = vecStartToCtr.RotateAxial(Norm, ang);
			var posEnd = Ctr - vecRotAtEnd;
			var tanEnd = (Norm.Cross(-vecRotAtEnd).ToUnit()) * sang;
			PosTanEnd = new PosTan3(posEnd, tanEnd);
		}

		/// <summary>
		/// Gets the arc center position
		/// </summary>
		public Vec3 Ctr { get; }

		/// <summary>
		/// Gets the normal to the plane of the circle
		/// </summary>
		public Vec3 Norm { get; }

		/// <summary>
		/// Gets the radius of the arc
		/// </summary>
		public double Radius { get; }

		/// <summary>
		/// Gets the included angle of the arc
		/// </summary>
		public double Ang { get; }

		/// <summary>
		/// Determines whether this instance is approximately equal to another
		/// </summary>
		public bool Approx(CircArc3 other, double tol) {
			return PosTanStart.Approx(other.PosTanStart, tol) && PosTanEnd.Approx(other.PosTanEnd, tol) &&
			       Ctr.Approx(other.Ctr, tol) && Norm.Approx(other.Norm, tol) &&
			       DORROVANMath.Approx(Radius, other.Radius, tol) && DORROVANMath.Approx(Len, other.Len, tol) &&
			       DORROVANMath.Approx(Ang, other.Ang, tol);
		}


		/// <summary>
		/// Gets the path length of the arc
		/// </summary>
		public override double Len { get; }

		/// <summary>
		/// Gets the starting position and tangent of the arc
		/// </summary>
		public override PosTan3 PosTanStart { get; }

		/// <summary>
		/// Gets the ending position and tangent of the arc
		/// </summary>
		public override PosTan3 PosTanEnd { get; }


		/// <summary>
		/// Calculates the position and tangent at a given along distance along the arc
		/// </summary>
		/// <param name="along">0 &lt;= along &lt;= Len</param>
		public override PosTan3 PosTanAt(double along) {
			// Both ends return the stored values, so there is no rounding at the ends. Distances
			// within Tol outside the arc snap to an end before the range check below.
			if (DORROVANMath.Approx(along, 0, Tol)) return PosTanStart;
			if (DORROVANMath.Approx(along, Len, Tol)) return PosTanEnd;
			if ((along < 0) || (along > Len)) throw new DORROVANException("CircArc3.PosTanAt: Invalid 'along' length");

			double sang = DORROVANMath.SignNaN(Ang);

			// Rotating axis is perpendicular to both the normal and the starting tangent
			var axisRot = Norm.Cross(PosTanStart.Tan) * sang;

			// Rotation angle is the travel distance scaled circumferentially around the radius
			double angRot = sang * (along / Radius);

			// axisRot is the unit vector from the start toward the center. Rotating it by the
			// travelled angle gives the direction to the center from the requested point. Example:
			// a travel of a quarter circumference, pi·Radius/2, turns it by pi/2.
			var vecRotStart = axisRot.RotateAxial(Norm, angRot);
			var pos = Ctr - (vecRotStart * Radius);
			// Uses the same cross-product order and sign as the constructor, so the results are
			// consistent with PosTanStart and PosTanEnd.
			var tan = (vecRotStart.Cross(Norm).ToUnit()) * sang;

			return new PosTan3(pos, tan);
		}

		/// <summary>
		/// Calculates the Z coordinate on the arc corresponding to
		/// the given XY coordinates
		/// </summary>
		private double ZOrigFromXYOrig(double x, double y) {
			// Treats the circle as centred on the origin and solves x² + y² + z² = Radius² for z.
			// Example: radius 5, x 3 and y 0 give z 4.
			double radSq = DORROVANMath.Sq(Radius);
			double xSq = DORROVANMath.Sq(x);
			double ySq = DORROVANMath.Sq(y);

			double zSq = radSq - xSq - ySq;
			if (zSq < 0) throw new DORROVANException("CircArc3.PosOrigFromXYOrig: Position not on circle");
			double z = Math.Sqrt(zSq);

			var pos = new Vec3(x, y, z);
			// The positive root is kept when it lies in the plane through the origin perpendicular
			// to Norm. Otherwise the negative root is returned without being tested.
			bool ckOut = DORROVANMath.Approx(Norm.Dot(pos), 0, Tol);
			return ckOut ? z : -z;
		}

		/// <summary>
		/// Calculates the positions on the arc at the given origin X coordinate
		/// </summary>
		/// <remarks>
		/// Zero, one, or two positions are returned
		///
		/// <para>Cases:</para>
		/// Norm == X: zero positions
		/// Norm == Y: zero or one positions
		/// Otherwise: zero, one or two positions
		/// </remarks>
		private List<Vec3> PosiOrigAtXOrig(double x) {
			var posiOut = new List<Vec3>();
			if (Norm.Approx(DORROVANMath.AxisX, Tol)) return posiOut; // Normal to YZ plane: line constant X, no intersection

			if (Norm.Approx(DORROVANMath.AxisY, Tol)) { // Normal to XZ plane: line near Z
				// Check whether tangent to point
				if (DORROVANMath.Approx(Math.Abs(x), Radius, Tol)) {
					// Within Tol of ±Radius the vertical line only touches the circle, so a single
					// point is returned.
					posiOut.Add(new Vec3(x, 0, 0));
					return posiOut;
				}

				if ((x < -Radius) || (x > Radius)) return posiOut;

				// An x strictly inside the radius meets the circle twice, once with positive z and
				// once with negative z.
				double zNormY = ZOrigFromXYOrig(x, 0);
				posiOut.Add(new Vec3(x, 0, zNormY));
				posiOut.Add(new Vec3(x, 0, -zNormY));
				return posiOut;
			}

			// Normal is in none of the principal directions

			// Get normal direction components
			double kx = Norm.X;
			double ky = Norm.Y;
			double kz = Norm.Z;

			double kxSq = DORROVANMath.Sq(kx);
			double kySq = DORROVANMath.Sq(ky);
			double kzSq = DORROVANMath.Sq(kz);
			double xSq = DORROVANMath.Sq(x);
			double radSq = DORROVANMath.Sq(Radius);

			// Points satisfy Norm·p = 0 and |p| = Radius. Eliminating z with x fixed gives a
			// quadratic in y with a = ky² + kz², b = 2·kx·ky·x and c = (kx² + kz²)·x² −
			// kz²·Radius². discrDenom is 2a, discrTerm is b² − 4ac and radic is −b.
			double discrDenom = 2 * ((kySq) + (kzSq));
			if (discrDenom == 0) throw new DORROVANException("CircArc3.PosiAtX: Zero denominator");

			var discrTerm1 = 4 * kxSq * kySq * xSq;
			var discrTerm2 = 4 * (kySq + kzSq) * ((kxSq + kzSq) * xSq - kzSq * radSq);
			var discrTerm = discrTerm1 - discrTerm2;
			// A negative discriminant means the plane of constant x misses the circle, so no
			// points are returned.
			if (discrTerm < 0) return posiOut;
			var discr = Math.Sqrt(discrTerm);
			var radic = -2 * kx * ky * x;

			// Only include second solution if discriminant is not zero
			// this allows a single duplicate solution to be returned
			double y = (radic + discr) / discrDenom;
			double z = ZOrigFromXYOrig(x, y);
			posiOut.Add(new Vec3(x, y, z));

			if (!DORROVANMath.Approx(discr, 0, Tol)) {
				double yTwo = (radic - discr) / discrDenom;
				double zTwo = ZOrigFromXYOrig(x, yTwo);
				posiOut.Add(new Vec3(x, yTwo, zTwo));
			}

			return posiOut;
		}

		/// <summary>
		/// Gets the Y range over the length of the arc
		/// </summary>
		public override NumRg RgY() => RgY(0, Len);

		/// <summary>
		/// Gets the Y range over a portion of the length of the arc
		/// </summary>
		/// <param name="alongStart">Along length of the start</param>
		/// <param name="alongEnd">Along length of the end</param>
		public override NumRg RgY(double alongStart, double alongEnd) {
			if (Norm.Approx(DORROVANMath.AxisY, Tol) || Norm.Approx(-DORROVANMath.AxisY, Tol)) return new NumRg(Ctr.Y); // Flat when normal is in Y direction

			// Get start and end positions (from reversing if necessary)
			Vec3 posStart, posEnd;
			// Swapping the ends for a negative angle lets the angular sweep below always run from
			// posStart to posEnd in one rotational sense about Norm.
			if (Ang < 0)
			{ // Negative angle means that start and end are reversed
				posStart = PosTanAt(alongEnd).Pos;
				posEnd = PosTanAt(alongStart).Pos;
			}
			else
			{ // Positive angle means that start and end are as given
				posStart = PosTanAt(alongStart).Pos;
				posEnd = PosTanAt(alongEnd).Pos;
			}

			// Get an rotated coordinate system where X is the start vector from the center
			var vecStart = posStart - Ctr;
			if (vecStart.IsZero(Tol)) throw new DORROVANException("CircArc3.RgY: Invalid start position");
			var vecEnd = posEnd - Ctr;
			if (vecEnd.IsZero(Tol)) throw new DORROVANException("CircArc3.RgY: Invalid end position");
			// unitRot1 lies in the arc plane and is perpendicular to Y, while unitRot2 is the
			// in-plane direction with the largest Y component. Y along the circle therefore varies
			// with the sine of the angle measured from unitRot1, peaking at +pi/2 and bottoming at
			// -pi/2.
			var unitRot1 = (DORROVANMath.AxisY.Cross(Norm)).ToUnit();
			var unitRot2 = (Norm.Cross(unitRot1)).ToUnit();
			double x1 = vecStart.Dot(unitRot1);
			double y1 = vecStart.Dot(unitRot2);
			double x2 = vecEnd.Dot(unitRot1);
			double y2 = vecEnd.Dot(unitRot2);

			// Get starting and ending angles
			double rotAtStart = Math.Atan2(y1, x1); // Angle from X axis to position, which is rotated start of arc
			double rotAtEnd = Math.Atan2(y2, x2); // Angle from X axis to position, which is rotated end of arc
			while (rotAtEnd < rotAtStart) rotAtEnd += DORROVANMath.TwoPi;

			// rotAtEnd can exceed pi after being raised by whole turns, so each extreme below is
			// tested at two angle values to catch it in either form.
			var rgRot = new NumRg(rotAtStart, rotAtEnd);

			// Calculate minimum
			double ptRotPlusXMinus;
			if (rgRot.Contains(-DORROVANMath.HalfPi) || rgRot.Contains(4.71238898038469)) { // Rotated axis covered
				var ptFlatPlusXMinus = Ctr - unitRot2 * Radius;
				ptRotPlusXMinus = ptFlatPlusXMinus.Y;
			} else { // Rotated axis not covered
				// When no extreme angle lies inside the sweep, Y changes monotonically over the
				// portion, so the lower end value is the minimum.
				double ptRotStartY = posStart.Y;
				double ptRotEndY = posEnd.Y;
				ptRotPlusXMinus = Math.Min(ptRotStartY, ptRotEndY);
			}

			// Calculate maximum
			double ptRotMinusXPlus;
			if (rgRot.Contains(7.85398163397448) || rgRot.Contains(DORROVANMath.HalfPi)) { // Opposite rotated axis covered
				var ptFlatMinusXPlus = Ctr + unitRot2 * Radius;
				ptRotMinusXPlus = ptFlatMinusXPlus.Y;
			} else { // Opposite rotated axis not covered
				// Mirrors the minimum case: without the top of the circle in the sweep, the higher
				// end value is the maximum.
				double ptRotStartY = posStart.Y;
				double ptRotEndY = posEnd.Y;
				ptRotMinusXPlus = Math.Max(ptRotStartY, ptRotEndY);
			}

			return new NumRg(ptRotPlusXMinus, ptRotMinusXPlus);
		}

		/// <summary>
		/// Calculates the bending radius at a given along distance along the arc
		/// </summary>
		/// <param name="along">0 &lt;= along &lt;= Len</param>
		public override double BendRadiusAt(double along) {
			// The radius is the same everywhere on the arc. Only the range is checked, with
			// tolerance Tol at both ends.
			if (DORROVANMath.Less(along, 0, Tol) || DORROVANMath.Greater(along, Len, Tol)) throw new DORROVANException("CircArc3.BendRadiusAt: Invalid 'along' length");
			return Radius;
		}

		/// <summary>
		/// Determines the bend radius over a portion of this arc
		/// </summary>
		/// <param name="alongStart">0 &lt;= along &lt;= Len</param>
		/// <param name="alongEnd">0 &lt;= along &lt;= Len</param>
		public override double BendRadiusOver(double alongStart, double alongEnd) {
			CkThrowAlong(alongStart, alongEnd);
			return Radius;
		}

		/// <summary>
		/// Calculates the position and tangent on the arc nearest to the given position
		/// </summary>
		public override PosTan3 PosTanNear(Vec3 pos) {
			if (pos.Approx(Ctr, Tol)) return PosTanStart; // Any position at circle center is valid - just use the start position

			// Calculate X and Y vectors on the plane of the circle
			var vecStartToCtr = PosTanStart.Pos - Ctr;
			// unitX points from the center to the start, so angle 0 in this frame is the start of
			// the arc.
			var unitX = vecStartToCtr.ToUnit();
			var unitY = (Norm.Cross(vecStartToCtr)).ToUnit();

			// Calculate angle from the X vector to the pos vector
			var vecCtrPos = pos - Ctr;
			double xCster = vecCtrPos.Dot(unitX);
			double yCster = vecCtrPos.Dot(unitY);
			// Atan2 gives the direction of pos, projected into the arc plane, as an angle in [-pi,
			// pi] measured from the start.
			double rotFrom = Math.Atan2(yCster, xCster);

			// Reduce the angle to within the arc, going round the circle when that comes nearer
			var rgRot = NumRg.FromUnord(0, Ang);
			double sang = DORROVANMath.SignNaN(Ang);
			double rotRound = rotFrom + sang * DORROVANMath.TwoPi;
			if (rgRot.Dist(rotRound) < rgRot.Dist(rotFrom)) rotFrom = rotRound;
			double rotNear = rgRot.Near(rotFrom);

			// Calculate the position
			double xNear = Radius * Math.Cos(rotNear);
			double yNear = Radius * Math.Sin(rotNear);
			var posNear = Ctr + xNear * unitX + yNear * unitY;

			// Calculate the tangent
			double xTan = -Math.Sin(rotNear);
			double yTan = Math.Cos(rotNear);
			var tanNear = (xTan * unitX + yTan * unitY) * sang;

			return new PosTan3(posNear, tanNear);
		}

		/// <summary>
		///  Gets a value indicating whether the centerline of this primitive lies on the XY plane
		/// </summary>
		public override bool IsXY {
			get {
				// Requires the center at Z ≈ 0 and the normal along +Z or -Z. Then every point of
				// the circle shares the center's Z.
				if (!DORROVANMath.Approx(Ctr.Z, 0, Tol)) return false;
				return Norm.Approx(DORROVANMath.AxisZ, Tol) || Norm.Approx(-DORROVANMath.AxisZ, Tol);
			}
		}
	}
}
