/*
 * Describes a buried utility line by label, size, clearance, type and an ordered list of data
 * points. Its methods project those points onto a bore path to find where the line crosses the rod
 * plan and which pair of points brackets a crossing. Equality compares the descriptive fields and
 * the points in order, but ignores Id, ClientCode and FullName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galrinor.BoreAssist.Calc;
using Galrinor.BoreAssist.Repository;

namespace Galrinor.BoreAssist.Models
{
  public class Utility
  {
    public string Id { get; set; }

    public string Label { get; set; }

    public float Diameter { get; set; }

    public float Clearance { get; set; }

    public UtilityType Type { get; set; }

    public List<UtilityDataPoint> Points { get; set;}

    public string ClientCode { get; set; }

    public string FullName { get; set; }

    public Utility()
    {
      // Every new instance gets a fresh random Id, so two otherwise equal utilities still have
      // different Ids.
      Id = Guid.NewGuid().ToString();
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as Utility);
    }

    protected bool Equals(Utility other)
    {
      if (ReferenceEquals(other, null))
      {
        return false;
      }

      if (!string.Equals(Label, other.Label))
      {
        return false;
      }

      if (!Diameter.Equals(other.Diameter))
      {
        return false;
      }

      if (!Clearance.Equals(other.Clearance))
      {
        return false;
      }

      if (!Equals(Type, other.Type))
      {
        return false;
      }

      return PointsAreEquivalent(other.Points);
    }

    private bool PointsAreEquivalent(List<UtilityDataPoint> otherPoints)
    {
      if (Points == null)
      {
        return otherPoints == null;
      }

      if (otherPoints == null)
      {
        return false;
      }

      // && short-circuits after a count mismatch, so with 3 points against 2 the loop never
      // indexes past the shorter list.
      bool isEqual = Points.Count == otherPoints.Count();
      for (int i = 0; i < Points.Count; i++)
      {
        isEqual = isEqual && Points[i].Equals(otherPoints[i]);
      }

      return isEqual;
    }

    /// <summary>
    /// Builds a rod plan from the bore path, gathers every crossing, and keeps the one nearest the
    /// given point; it returns null when there are no crossings.
    /// </summary>
    public Point3D ClosestIntersection(Point3D point, BorePath borePath)
    {
      var utilityIntersection = new UtilityIntersections();
      var rodPlan = RodByRod.RodPlan(borePath); 
      var intersections = utilityIntersection.Intersections(this, rodPlan, borePath);

      Point3D closest = null;
      var closestDistance = double.MaxValue;
      intersections.ForEach(intersection =>
      {
        var distance = LineMath.DistanceBetween(point, intersection);
        // The strict comparison keeps the first of equal distances; for example, distances 5, 3, 3
        // select the second intersection.
        if (closestDistance > distance)
        {
          closest = intersection;
          closestDistance = distance;
        }
      });

      return closest;
    }

    /// <summary>
    /// Walks consecutive point pairs projected with PointOn and returns the first pair for which
    /// FindOnVectorSegment does not throw. With fewer than two points, or with no matching pair,
    /// the list is empty.
    /// </summary>
    public List<UtilityDataPoint> FindAdjacentUtilityPoints(Point3D intersection, BorePath borePath)
    {
      var lineMath = new LineMath();

      for (int i = 0; i < Points.Count - 1; i++)
      {
        var first = Points[i].PointOn(borePath);
        var second = Points[i + 1].PointOn(borePath);
        try
        {
          lineMath.FindOnVectorSegment(first, second, intersection.X, intersection.Z);
          return new List<UtilityDataPoint> { Points[i], Points[i + 1] };
        }
        catch (ArgumentException)
        {
          continue;
        }
      }

      return new List<UtilityDataPoint>();
    }

    public override int GetHashCode()
    {
      unchecked
      {
        var hashCode = Label != null ? Label.GetHashCode() : 0;
        hashCode = (hashCode * 397) ^ Diameter.GetHashCode();
        hashCode = (hashCode * 397) ^ Clearance.GetHashCode();
        hashCode = (hashCode * 397) ^ (Type != null ? Type.GetHashCode() : 0);
        hashCode = (hashCode * 397) ^ (Points != null ? Points.Count : 0);
        return hashCode;
      }
    }
  }
}
