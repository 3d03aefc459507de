/*
 * Gives the distance along the bore line for a point or for a topography point.
 */
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.Calc
{
  public interface IBoreLineDistance
  {
    double GetBoreLineDistanceAtPoint(Point3D searchPoint);

    double GetBoreLineDistanceAtTopographyPoint(Point3D searchPoint);
  }
}
