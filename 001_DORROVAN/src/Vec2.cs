/*
 * An immutable 2D vector of doubles with exact equality and hashing, tolerance comparison through
 * DORROVANMath.Approx, component-wise arithmetic, and helpers for length, direction and unit
 * vectors. The zero checks in Ang and ToUnit test for exact zero only, so a tiny nonzero vector
 * still passes them.
 */
using System;
using static System.Math;

namespace DORROVAN
  {
  public struct Vec2
    {
    public Vec2 (double x, double y)
      {
      X = x;
      Y = y;
      }

    // X

    public double X { get; }

    // Y

    public double Y { get; }

    #region Object methods

    public override bool Equals (Object obj)
      {
      if (obj == null)
        return false;
      if (obj.GetType () != GetType ())
        return false;
      Vec2 other = (Vec2)obj;
      return other == this;
      }

    /// <summary>
    /// Mixes both components with the constants 17 and 23, so values that are equal under == hash
    /// alike.
    /// </summary>
    public override int GetHashCode ()
      {
      int hash = 17;
      hash = hash * 23 + X.GetHashCode ();
      hash = hash * 23 + Y.GetHashCode ();
      return hash;
      }

    #endregion

    #region Operators

    public static bool operator == (Vec2 vecL, Vec2 vecR)
      {
      return vecL.X == vecR.X && vecL.Y == vecR.Y;
      }

    public static bool operator != (Vec2 vecL, Vec2 vecR)
      {
      return !(vecL == vecR);
      }

    #endregion

    // Approx()

    public bool Approx (Vec2 other, double tol)
    {
    // Each component is compared separately with the same tolerance, which makes this a box test
    // rather than a distance test.
    if (!DORROVANMath.Approx (X, other.X, tol))
      return false;
    return DORROVANMath.Approx (Y, other.Y, tol);
    }

    // -

    public static Vec2 operator - (Vec2 vec)
      {
      return new Vec2 (-vec.X, -vec.Y);
      }

    // Vec + Vec

    public static Vec2 operator + (Vec2 vecL, Vec2 vecR)
      {
      return new Vec2 (vecL.X + vecR.X, vecL.Y + vecR.Y);
      }

    // Vec - Vec

    public static Vec2 operator - (Vec2 vecL, Vec2 vecR)
      {
      return new Vec2 (vecL.X - vecR.X, vecL.Y - vecR.Y);
      }

    // Vec * Sc

    public static Vec2 operator * (Vec2 vec, double sc)
      {
      return new Vec2 (vec.X * sc, vec.Y * sc);
      }

    // Sc * Vec2

    public static Vec2 operator * (double sc, Vec2 vec)
      {
      return vec * sc;
      }

    // Vec / Sc

    public static Vec2 operator / (Vec2 vec, double denom)
      {
      // A zero denominator follows IEEE rules and gives infinities or NaN instead of throwing.
      return new Vec2 (vec.X / denom, vec.Y / denom);
      }

    // Dot()

    public double Dot (Vec2 vec)
      {
      return X * vec.X + Y * vec.Y;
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
        return false;
        }
      }

    // IsZero()

    public bool IsZero ()
    {
    // Exact test; the tolerance overload below also accepts near-zero components.
    return X == 0 && Y == 0;
    }

    // IsZero()

    public bool IsZero (double tol)
      {
      if (!DORROVANMath.Approx (X, 0, tol))
        return false;
      return DORROVANMath.Approx (Y, 0, tol);
      }

    // Mag()

    public double Mag ()
      {
      return Sqrt (X * X + Y * Y);
      }

    // Ang

    public double Ang
      {
      get
        {
        // The result is in radians from -π to π, measured from +X toward +Y; for example, (0,1)
        // gives π/2.
        if (IsZero ())
          throw new DORROVANException ("Vec2.Ang: Vector has zero length");
        return Atan2 (Y, X);
        }
      }

    // ToUnit()

    public Vec2 ToUnit ()
      {
      double mag = Mag ();
      if (mag == 0)
        throw new DORROVANException ("Vec2.ToUnit: Vector has zero length");
      return this / mag;
      }

    // Diag()

    public Vec2 Diag ()
      {
      // Swaps the components, mirroring across the line Y = X, so (1,2) becomes (2,1).
      return new Vec2 (Y, X);
      }
    }
  }
