/*
 * An immutable 3D vector of doubles that the position and box types build on, with arithmetic, dot
 * and cross products, tolerance tests, and conversion between directions and pitch/azimuth angles.
 * Pitch is measured from the XZ plane toward +Y, and azimuth in the XZ plane from +X toward +Z.
 * FromPitchAzi, Pitch, Azi and Rotate all share that convention. == and the argument-free IsZero
 * compare exactly, while Approx, IsParallel and Mult take a tolerance.
 */
using System;
using static System.Math;

namespace DORROVAN
	{
	public struct Vec3
		{
    public static Vec3 FromPitchAzi (double pitch, double azi)
      {
      // Example: pitch 0 and azi π/2 give (0,0,1), and pitch π/2 gives (0,1,0) for any azi. The
      // vector is unit length by construction, so ToUnit only evens out rounding.
      double x = Cos (pitch) * Cos (azi);
      double y = Sin (pitch);
      double z = Cos (pitch) * Sin (azi);
      Vec3 vec = new Vec3 (x, y, z);
      return vec.ToUnit ();
      }

    // CkCollinear()

    public static bool CkCollinear (Vec3 posA, Vec3 posB, Vec3 posC, double tol)
			{
			// The cross product of two edges is zero when the three points line up; the tolerance
			// is absolute, so its meaning scales with the edge lengths.
			Vec3 aa = posA - posB;
			Vec3 bb = posB - posC;
			Vec3 cross = aa.Cross (bb);
			return cross.IsZero (tol);
			}

		public Vec3 (double x, double y, double z)
			{
			X = x;
			Y = y;
			Z = z;
			}

		// X

		public double X { get; }

		// Y

		public double Y { get; }

		// Z

		public double Z { get; }

		#region Object methods

		public override bool Equals (Object obj)
			{
			if (obj == null)
				return false;
			if (obj.GetType () != GetType ())
				return false;
			Vec3 other = (Vec3)obj;
			return other == this;
			}

		public override int GetHashCode ()
			{
			int hash = 17;
			hash = hash * 23 + X.GetHashCode ();
			hash = hash * 23 + Y.GetHashCode ();
			hash = hash * 23 + Z.GetHashCode ();
			return hash;
			}

		#endregion

		#region Operators

		public static bool operator == (Vec3 vecL, Vec3 vecR)
			{
			return vecL.X == vecR.X && vecL.Y == vecR.Y && vecL.Z == vecR.Z;
			}

		public static bool operator != (Vec3 vecL, Vec3 vecR)
			{
			return !(vecL == vecR);
			}

		#endregion

		// Approx()

		public bool Approx (Vec3 other, double tol)
			{
			if (!DORROVANMath.Approx (X, other.X, tol))
				return false;
			if (!DORROVANMath.Approx (Y, other.Y, tol))
				return false;
			return DORROVANMath.Approx (Z, other.Z, tol);
			}

		// IsParallel()

		public bool IsParallel (Vec3 other, double tol)
			{
			// A zero vector would make ToUnit divide by zero, so it is rejected first.
			if (IsZero (tol) || other.IsZero (tol))
				throw new DORROVANException ("Vec3.IsParallel: Zero vector");
			Vec3 unitL = ToUnit ();
			Vec3 unitR = other.ToUnit ();
			Vec3 cross = unitL.Cross (unitR);
			// The cross product of two unit vectors has the magnitude of the sine of the angle
			// between them, so opposite directions also count as parallel.
			return cross.Mag () <= tol;
			}

		// Mult()

		public double Mult (Vec3 bas, double tol)
			{
			// Gives the ratio of one component to its base component; it is NaN when exactly one
			// of the two is near zero and 0 when both are.
			double multComp (double comp, double compBas)
				{
				if (Double.IsNaN (comp) || Double.IsNaN (compBas))
					return Double.NaN;
				bool tstCompZero = DORROVANMath.Approx (comp, 0, tol);
				bool tstCompBasZero = DORROVANMath.Approx (compBas, 0, tol);
				if (tstCompZero != tstCompBasZero)
					return Double.NaN;
				if (tstCompZero) // both comp and compBas are zero
					return 0;
				double magComp = Abs (comp);
				double magCompBas = Abs (compBas);
				if (Double.IsInfinity (comp))
					{
					if (magComp == magCompBas)
						return Double.PositiveInfinity;
					else
						return Double.NegativeInfinity;
					}
				return comp / compBas;
				}
			// Finds the scalar k with this ≈ k * bas, or returns NaN when there is none. Example:
			// (2,4,6) over (1,2,3) gives the ratios 2, 2 and 2 and returns 2.
			if (!DORROVANMath.IsFinite (bas.X) || !DORROVANMath.IsFinite (bas.Y) || !DORROVANMath.IsFinite (bas.Z))
				return Double.NaN;
			if (Approx (bas, tol))
				return 1.0;
			double multX = multComp (X, bas.X);
			double multY = multComp (Y, bas.Y);
			double multZ = multComp (Z, bas.Z);
			if (Double.IsNaN (multX) || Double.IsNaN (multY) || Double.IsNaN (multZ))
				return Double.NaN;
			// All three ratios must agree within tol.
			if (!DORROVANMath.Approx (multX, multY, tol) || !DORROVANMath.Approx (multY, multZ, tol))
				return Double.NaN;
			return multX;
			}

		// -

		public static Vec3 operator - (Vec3 vec)
			{
			return new Vec3 (-vec.X, -vec.Y, -vec.Z);
			}

		// Vec + Vec

		public static Vec3 operator + (Vec3 vecL, Vec3 vecR)
			{
			return new Vec3 (vecL.X + vecR.X, vecL.Y + vecR.Y, vecL.Z + vecR.Z);
			}

		// Vec - Vec

		public static Vec3 operator - (Vec3 vecL, Vec3 vecR)
			{
			return new Vec3 (vecL.X - vecR.X, vecL.Y - vecR.Y, vecL.Z - vecR.Z);
			}

		// Vec * Sc

		public static Vec3 operator * (Vec3 vec, double sc)
			{
			return new Vec3 (vec.X * sc, vec.Y * sc, vec.Z * sc);
			}

		// Sc * Vec3

		public static Vec3 operator * (double sc, Vec3 vec)
			{
			return vec * sc;
			}

		// Vec / Sc

		public static Vec3 operator / (Vec3 vec, double denom)
			{
			return new Vec3 (vec.X / denom, vec.Y / denom, vec.Z / denom);
			}

		// Dot()

		public double Dot (Vec3 vec)
			{
			return X * vec.X + Y * vec.Y + Z * vec.Z;
			}

		// Cross()

		public Vec3 Cross (Vec3 other)
			{
			// Right-handed: (1,0,0) cross (0,1,0) is (0,0,1).
			double x1 = Y * other.Z - Z * other.Y;
			double y1 = Z * other.X - X * other.Z;
			double z1 = X * other.Y - Y * other.X;
			return new Vec3 (x1, y1, z1);
			}

		// IsNaN

		public bool IsNaN
			{
			get
				{
				if (Double.IsNaN (X))
					return true;
				if (Double.IsNaN (Y))
					return true;
				return Double.IsNaN (Z);
				}
			}

		// IsZero()

		public bool IsZero ()
			{
			return X == 0 && Y == 0 && Z == 0;
			}

		// IsZero()

		public bool IsZero (double tol)
			{
			if (!DORROVANMath.Approx (X, 0, tol))
				return false;
			if (!DORROVANMath.Approx (Y, 0, tol))
				return false;
			return DORROVANMath.Approx (Z, 0, tol);
			}

		// Mag()

		public double Mag ()
			{
			return Sqrt (X * X + Y * Y + Z * Z);
			}

    // Pitch

    public double Pitch
      {
      get
        {
        double mag = Mag ();
        if (mag == 0)
          throw new DORROVANException ("Vec3.Pitch: Vector has zero length");
        // Asin keeps the result between -π/2 and π/2, and dividing by the length lets any nonzero
        // vector through.
        return Asin (Y / mag);
        }
      }

    // Azi

    public double Azi
      {
      get
        {
        if (IsZero ())
          throw new DORROVANException ("Vec3.Azi: Vector has zero length");
        // Atan2 gives a result from -π to π, measured in the XZ plane from +X toward +Z.
        return Atan2 (Z, X);
        }
      }

    // Ang()

    public double Ang (AngType type)
      {
      // Returns Pitch or Azi; an undefined AngType value throws.
      switch (type)
        {
        case AngType.Pitch:
          return Pitch;
        case AngType.Azi:
          return Azi;
        default:
          throw new DORROVANException ("Vec3.GetAngle: Invalid angle type");
        }
      }

		// ToUnit()

		public Vec3 ToUnit ()
			{
			double len = Mag ();
			if (len == 0)
				throw new DORROVANException ("Vec3.ToUnit: Vector has zero length");
			return this / len;
			}

		// Rotate()

		public Vec3 Rotate (double pitch, double azi)
			{
			// Rotates about Z by pitch, turning X toward Y, then within the XZ plane by azi,
			// turning X toward Z. Applied to (1,0,0), it gives the same vector as
			// FromPitchAzi(pitch, azi).
			double x0 = X * Cos (pitch) * Cos (azi) + -Y * Sin (pitch) * Cos (azi) + -Z * Sin (azi);
			double y0 = X * Sin (pitch) + Y * Cos (pitch);
			double z0 = X * Cos (pitch) * Sin (azi) - Y * Sin (pitch) * Sin (azi) + Z * Cos (azi);
			return new Vec3 (x0, y0, z0);
			}

		// RotateAxial()

		public Vec3 RotateAxial (Vec3 axis, double ang)
			{
			// Rodrigues' Rotation Formula
			if (axis.IsZero ())
				throw new DORROVANException ("Vec3.RotateAxial: Invalid axis");
			// The rotation is about an axis through the origin; the axis may have any nonzero
			// length because it is normalised here.
			Vec3 unit = axis.ToUnit ();
			return this * Cos (ang) + unit.Cross (this) * Sin (ang) + unit * unit.Dot (this) * (1 - Cos (ang));
			}

		// AngTo()

		public double AngTo (Vec3 other)
			{
			// Atan2 of the cross magnitude and the dot product gives the unsigned angle from 0 to
			// π without normalising either vector, because both terms scale by the same product of
			// lengths.
			double sin = Cross (other).Mag ();
			double cos = Dot (other);
			return Atan2 (sin, cos);
			}
		}
	}
