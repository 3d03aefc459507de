/*
 * Describes a string of rods as a first rod length, a length shared by all later rods, and the
 * points at the rod joints, so n points describe n - 1 rods. Along turns a point index into
 * distance from the first point. RgY scans the points for the Y span of those whose X lies in a
 * given range.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace DORROVAN
  {
  public class RodPlan
    {
    public RodPlan (double lenRodFirst, double lenRodAfter, IReadOnlyList<RodPt> pts)
      {
      if (lenRodFirst <= 0.0001 || lenRodAfter <= 0.0001)
        throw new DORROVANException ("RodPlan: Invalid rod length");
      // At least two points are required, so CountRod is always at least one.
      if (pts.Count < 2)
        throw new DORROVANException ("RodPlan: Too few rod points");
      LenRodFirst = lenRodFirst;
      LenRodAfter = lenRodAfter;
      // The points are copied into an immutable list, so later changes to the caller's list do not
      // reach the plan.
      Pts = pts.ToImmutableList ();
      }

    public double LenRodFirst { get; }

    public double LenRodAfter { get; }

    public int CountRod { get { return Pts.Count - 1; } }

    public ImmutableList<RodPt> Pts { get; }

    public double Along (int idxPtRod)
      {
      // Example: LenRodFirst 3, LenRodAfter 9 and index 3 give 3 + 2*9 = 21.
      if (idxPtRod < 0 || idxPtRod >= Pts.Count)
        throw new DORROVANException ("RodByRodPlan.Along: Invalid index");
      if (idxPtRod == 0)
        return 0;
      else
        return LenRodFirst + (idxPtRod - 1) * LenRodAfter;
      }

    internal NumRg RgY (NumRg rgX)
      {
      // If no point's X lies in rgX, the minimum stays at positive infinity and the maximum at
      // negative infinity.
      double rgMin = double.PositiveInfinity;
      double rgMax = double.NegativeInfinity;
      foreach (RodPt pt in Pts)
        {
        if (rgX.Contains (pt.PosTan.Pos.X))
          {
          double y = pt.PosTan.Pos.Y;
          if (y < rgMin)
            rgMin = y;
          if (y > rgMax)
            rgMax = y;
          }
        }
      return new NumRg (rgMin, rgMax);
      }
    }

  /// <summary>
  /// One sampled point of a rod plan, holding indices, a position with its tangent, and two radii;
  /// points are compared by exact values.
  /// </summary>
  public struct RodPt
    {
    internal RodPt (int idxPrim, int idxSeg, PosTan3 posTan, double radiusAt, double radiusOver)
      {
      IdxPrim = idxPrim;
      IdxSeg = idxSeg;
      PosTan = posTan;
      RadiusAt = radiusAt;
      RadiusOver = radiusOver;
      }

    // IdxPrim

    public int IdxPrim { get; }

    // IdxSeg

    public int IdxSeg { get; }

    // PosTan

    public PosTan3 PosTan { get; }

    // RadiusAt

    public double RadiusAt { get; }

    // RadiusOver

    public double RadiusOver { get; }

    #region Object methods

    public override bool Equals (Object obj)
      {
      if (obj == null)
        return false;
      if (obj.GetType () != GetType ())
        return false;
      RodPt other = (RodPt)obj;
      return other == this;
      }

    public override int GetHashCode ()
      {
      int hash = 17;
      // IdxPrim takes no part in the hash or in ==, so two points that differ only in IdxPrim
      // count as equal.
      hash = hash * 23 + IdxSeg.GetHashCode ();
      hash = hash * 23 + PosTan.GetHashCode ();
      hash = hash * 23 + RadiusAt.GetHashCode ();
      hash = hash * 23 + RadiusOver.GetHashCode ();
      return hash;
      }

    #endregion

    #region Operators

    public static bool operator == (RodPt ptL, RodPt ptR)
      {
      if (ptL.IdxSeg != ptR.IdxSeg)
        return false;
      if (ptL.PosTan != ptR.PosTan)
        return false;
      if (ptL.RadiusAt != ptR.RadiusAt)
        return false;
      if (ptL.RadiusOver != ptR.RadiusOver)
        return false;
      return true;
      }

    public static bool operator != (RodPt ptL, RodPt ptR)
      {
      return !(ptL == ptR);
      }

    #endregion
    }
  }
