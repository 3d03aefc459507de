/*
 * Defines a mutable 3D point with value equality on X, Y and Z, plus a test of whether the point
 * lies on a segment, which asks LineMath for the segment's Y at the point's X and Z.
 */
using System;

using Galrinor.BoreAssist.Calc;

namespace Galrinor.BoreAssist.Models
{
  public class Point3D
  {
    public double X { get; set; }

    public double Y { get; set; }

    public double Z { get; set; }

    /// <summary>
    /// Returns false when FindOnVectorSegment throws ArgumentException. When the Y found is NaN, it
    /// falls back to a range test on Y alone; otherwise it needs an exact Y match with no
    /// tolerance.
    /// </summary>
    public bool IsOnLineSegment(Point3D lineStart, Point3D lineEnd)
    {
      bool isOnSegment = false;

      try
      {
        var lineMath = new LineMath();

        var intersection = lineMath.FindOnVectorSegment(lineStart, lineEnd, this.X, this.Z);
        if (double.IsNaN(intersection.Y))
        {
          // This is an inclusive test of Y between lineStart.Y and lineEnd.Y in either order; for
          // example, start Y 2, end Y 6 and point Y 4 give true.
          isOnSegment = Math.Max(lineStart.Y, lineEnd.Y) >= Y && this.Y >= Math.Min(lineStart.Y, lineEnd.Y);
        }
        else
        {
          isOnSegment = intersection.Y == Y;
        }
      }
      catch (ArgumentException)
      {
        // ignored
      }

      return isOnSegment;
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as Point3D);
    }

    protected bool Equals(Point3D other)
    {
      if (other == null)
      {
        return false;
      }

      return X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z);
    }

    /// <summary>
    /// A null left operand is handled here, so null == null is true and null == point is false; a
    /// null right operand reaches Equals and gives false.
    /// </summary>
    public static bool operator ==(Point3D point1, Point3D point2)
    {
      if (point1 is null)
      {
        if (point2 is null)
        {
          return true;
        }

        return false;
      }

      return point1.Equals(point2);
    }

    public static bool operator !=(Point3D point1, Point3D point2)
    {
      if (point1 is null)
      {
        if (point2 is null)
        {
          return false;
        }

        return true;
      }

      return !point1.Equals(point2);
    }

    public override int GetHashCode()
    {
      unchecked
      {
        var hashCode = X.GetHashCode();
        hashCode = (hashCode * 397) ^ Y.GetHashCode();
        hashCode = (hashCode * 397) ^ Z.GetHashCode();
        return hashCode;
      }
    }
  }
}
