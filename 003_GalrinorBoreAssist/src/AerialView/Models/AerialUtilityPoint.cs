/*
 * Lets a single vertex of a utility line be moved or removed on the aerial map.
 */
using Esri.ArcGISRuntime.Geometry;
using System.Linq;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.AerialView.Models
{
  public class AerialUtilityPoint : IAerialSelectable
  {
    public readonly UtilityDataPoint UtilityPoint;

    private readonly Worksite _worksite;

    public AerialUtilityPoint(UtilityDataPoint utilityPoint, Worksite worksite)
    {
      UtilityPoint = utilityPoint;
      _worksite = worksite;
    }

    public void Remove()
    {
      // Finds the first utility that holds this exact point. If no utility holds it, Remove does
      // nothing.
      var matchingUtility = _worksite.Utilities.FirstOrDefault(u => u.Points.Contains(UtilityPoint));
      if (matchingUtility != null)
      {
        // A utility with three points loses only this one. A utility with two or fewer points is
        // removed whole, so it is not left with a single point.
        if (matchingUtility.Points.Count() <= 2)
        {
          _worksite.Utilities.Remove(matchingUtility);
        }
        else
        {
          matchingUtility.Points.Remove(UtilityPoint);
        }
      }
    }

    public void Update(MapPoint mapPoint)
    {
      UtilityPoint.Location.MoveTo(new Galrinor.BoreAssist.Models.Location(mapPoint));
    }
  }
}
