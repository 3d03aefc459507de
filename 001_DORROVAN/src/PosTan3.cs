/*
 * Represents a point with a unit direction, which acts as a directed line in 3D. It answers
 * geometric questions between two such lines: near equality, parallelism, collinearity,
 * coplanarity, whether both can lie on one circle, and where they meet or pass closest. Every
 * constructor stores a unit tangent, and PosNear and Intersect rely on that unit length. OnCircle
 * builds the two radial lines and hands them to Intersect to find a centre; the other tests
 * combine Vec3 cross products, dot products and tolerance checks.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using static System.Math;

namespace DORROVAN
  {
  public struct PosTan3
    {
    /// <summary>
    /// The tangent is normalised here, so any nonzero length is accepted, and a zero tangent throws
    /// from Vec3.ToUnit.
    /// </summary>
    public PosTan3 (Vec3 pos, Vec3 tan)
      {
      Pos = pos;
      Tan = tan.ToUnit ();
      }

    /// <summary>
    /// pitch and azi are in radians, since they go straight into Math.Cos and Math.Sin inside
    /// Vec3.FromPitchAzi.
    /// </summary>
    public PosTan3 (Vec3 pos, double pitch, double azi)
      {
      Pos = pos;
      Tan = Vec3.FromPitchAzi (pitch, azi);
      }

    public PosTan3 (double x, double y, double z, double pitch, double azi)
      {
      Pos = new Vec3 (x, y, z);
      Tan = Vec3.FromPitchAzi (pitch, azi);
      }

    // Pos

    public Vec3 Pos { get; }

    // Tan

    public Vec3 Tan { get; }

    #region Object methods

    /// <summary>
    /// Uses the exact field comparison of ==; use Approx when rounding matters.
    /// </summary>
    public override bool Equals (Object obj)
      {
      if (obj == null)
        return false;
      if (obj.GetType () != GetType ())
        return false;
      PosTan3 other = (PosTan3)obj;
      return other == this;
      }

    public override int GetHashCode ()
      {
      int hash = 17;
      hash = hash * 23 + Pos.GetHashCode ();
      hash = hash * 23 + Tan.GetHashCode ();
      return hash;
      }

    #endregion

    #region Operators

    public static bool operator == (PosTan3 posTanL, PosTan3 posTanR)
      {
      return posTanL.Pos == posTanR.Pos && posTanL.Tan == posTanR.Tan;
      }

    public static bool operator != (PosTan3 posTanL, PosTan3 posTanR)
      {
      return !(posTanL == posTanR);
      }

    #endregion

    // Approx()

    public bool Approx (PosTan3 other, double tol)
      {
      if (!Pos.Approx (other.Pos, tol))
        return false;
      if (!Tan.Approx (other.Tan, tol))
        return false;
      return true;
      }

    // IsParallel()

    public bool IsParallel (PosTan3 other, double tol)
      {
      if (!Tan.IsParallel (other.Tan, tol))
        return false;
      return true;
      }

    // IsCollinear()

    public bool IsCollinear (PosTan3 other, double tol)
      {
      if (Approx (other, tol)) // "other" matches this
        return true;
      // Must have collinear tangents
      Vec3 posNext = other.Pos - Pos;
      // Positions that coincide but failed Approx must differ in tangent, so they are not
      // collinear; this check also keeps a zero chord away from IsParallel, which throws on it.
      if (posNext.IsZero (tol))
        return false;
      // IsParallel accepts opposite directions too, so a tangent pointing back along the chord
      // still passes.
      if (!Tan.IsParallel (posNext, tol))
        return false;
      if (!other.Tan.IsParallel (posNext, tol))
        return false;
      return true;
      }

    // IsCoplanar

    public bool IsCoplanar (PosTan3 other, double tol)
      {
      Vec3 posNext = other.Pos - Pos;
      // With no chord, two tangents through one point always share a plane.
      if (posNext.IsZero (tol))
        return true;
      // n0 and n1 are the normals of the planes spanned by the chord and each tangent; the planes
      // coincide when the normals match in either sign.
      Vec3 n0 = posNext.Cross (Tan);
      Vec3 n1 = posNext.Cross (other.Tan);
      // A tangent along the chord lies in every plane through the chord, so it cannot rule
      // coplanarity out.
      if (n0.IsZero (tol) || n1.IsZero (tol))
        return true;
      n0 = n0.ToUnit ();
      n1 = n1.ToUnit ();
      if (n0.Approx (n1, tol) || n0.Approx (-n1, tol))
        return true;
      return false;
      }

    // OnCircle()

    public bool OnCircle (PosTan3 other, double tol)
      {
      Vec3 posNext = other.Pos - Pos;
      if (posNext.IsZero (tol))
        return true;
      // n0 and n1 are normals of the planes that hold each tangent and the chord; a tangent along
      // the chord gives a zero normal, and then the pair cannot lie on one circle.
      Vec3 n0 = Tan.Cross (posNext);
      Vec3 n1 = other.Tan.Cross (posNext);
      if (n0.IsZero (tol) || n1.IsZero (tol))
        return false;
      // m0 and m1 lie in those planes at right angles to each tangent, so they point along the
      // radii at each position.
      Vec3 m0 = Tan.Cross (n0);
      Vec3 m1 = other.Tan.Cross (n1);
      // When both radii run along the chord, the positions sit at opposite ends of a diameter, and
      // no centre needs to be computed.
      if (m0.IsParallel (posNext, tol) && m1.IsParallel (posNext, tol))
        return true;
      PosTan3 posTan0 = new PosTan3 (Pos, m0);
      PosTan3 posTan1 = new PosTan3 (other.Pos, m1);
      // The centre is where the two radial lines meet; skew or parallel radii give null and a
      // false result.
      Vec3? posi = posTan0.Intersect (posTan1, tol);
      if (!posi.HasValue)
        return false;
      double r0 = (Pos - posi.Value).Mag ();
      double r1 = (other.Pos - posi.Value).Mag ();
      // Equal distances from the centre to both positions place them on one circle.
      return DORROVANMath.Approx (r0, r1, tol);
      }

    // Intersect

    public Vec3? Intersect (PosTan3 other, double tol)
      {
      Vec3 pos0 = Pos;
      Vec3 tan0 = Tan;
      Vec3 pos1 = other.Pos;
      Vec3 tan1 = other.Tan;
      // Solving pos0 + t*tan0 = pos1 + u*tan1 and crossing both sides with tan1 gives t*m = n, so
      // t is ±|n|/|m|. Example: pos0 (0,0,0), tan0 (1,0,0), pos1 (2,1,0) and tan1 (0,1,0) give n
      // (0,0,2), m (0,0,1), t0 2 and the point (2,0,0).
      Vec3 n = (pos1 - pos0).Cross (tan1);
      Vec3 m = tan0.Cross (tan1);
      // Parallel tangents have no single crossing point.
      if (m.IsZero (tol))
        return null;
      if (n.IsZero (tol))                        // Identical lines
        return pos0;
      // When n is not parallel to m, no t solves t*m = n, so the lines are skew.
      if (!n.IsParallel (m, tol))
        return null;
      double t0 = Math.Sign (n.Dot (m)) * n.Mag () / m.Mag ();
      return pos0 + t0 * tan0;
      }

    // PosNear

    public Vec3 PosNear (Vec3 pos)
      {
      // s is the signed distance along the unit tangent to the foot of the perpendicular from pos.
      // Example: Pos (0,0,0), Tan (1,0,0) and pos (3,4,0) give s 3 and the point (3,0,0).
      double s = -(Pos - pos).Dot (Tan);
      return Pos + Tan * s;
      }

    // PosiNear

    public Tuple<Vec3, Vec3> PosiNear (PosTan3 other, double tol)
      {
      Vec3 pos0 = Pos;
      Vec3 tan0 = Tan;
      Vec3 pos1 = other.Pos;
      Vec3 tan1 = other.Tan;
      // The result holds the closest point on this line first and the closest point on other
      // second.
      Vec3 n = tan1.Cross (tan0);
      Vec3 m0 = tan0.Cross (tan1);
      if (n.IsZero (tol) || m0.IsZero (tol))                // Parallel
        {
        throw new DORROVANException ("PosTan3.PosiNear: Lines are parallel");
        }
      Vec3 h0 = tan1.Cross (m0);
      double s0 = (pos1 - pos0).Dot (h0) / tan0.Dot (h0);
      Vec3 pi0 = pos0 + s0 * tan0;
      Vec3 h1 = tan0.Cross (n);
      double s1 = (pos0 - pos1).Dot (h1) / tan1.Dot (h1);
      Vec3 pi1 = pos1 + s1 * tan1;
      return new Tuple<Vec3, Vec3> (pi0, pi1);
      }

    // RotateAxial()

    public PosTan3 RotateAxial (Vec3 axis, double ang)
      {
      // Both position and tangent turn about an axis through the origin, not through Pos.
      Vec3 pos1 = Pos.RotateAxial (axis, ang);
      Vec3 tan1 = Tan.RotateAxial (axis, ang);
      return new PosTan3 (pos1, tan1);
      }

    // Rotate()

    public PosTan3 Rotate (double pitch, double azi)
      {
      // Position and tangent get the same pitch-then-azimuth rotation from Vec3.Rotate.
      return new PosTan3 (Pos.Rotate (pitch, azi), Tan.Rotate (pitch, azi));
      }
    }
  }
