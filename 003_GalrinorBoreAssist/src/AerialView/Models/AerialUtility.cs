/*
 * Moves a whole worksite utility on the aerial map, or removes it.
 */
using Esri.ArcGISRuntime.Geometry;
using System.Linq;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.AerialView.Models
{
  /// <summary>
  /// A worksite utility viewed from the Aerial view
  /// </summary>
  public class AerialUtility : IAerialMovable, IAerialSelectable
  {
    public readonly Utility Utility;

    private readonly Worksite _worksite;

    public AerialUtility(Utility utility, Worksite worksite)
    {
      Utility = utility;
      _worksite = worksite;
    }

    public void Move(MapPoint fromPoint, MapPoint toPoint)
    {
      var fromLocation = new Location(fromPoint);
      var toLocation = new Location(toPoint);

      // Every point shifts by the same latitude and longitude deltas, so the utility is translated
      // without being reshaped. A drag from (35.000, -97.000) to (35.002, -97.001) adds +0.002
      // latitude and -0.001 longitude to each point.
      double latitudeDelta = toLocation.Latitude - fromLocation.Latitude;
      double longitudeDelta = toLocation.Longitude - fromLocation.Longitude;

      Utility.Points.ForEach(p => p.Location.Move(latitudeDelta, longitudeDelta));
    }

    public void Remove()
    {
      // The utility is removed from the worksite list by reference.
      _worksite.Utilities.Remove(Utility);
    }

    [System.Obsolete("Update is not implemented yet. Do not use it.", true)]
    public void Update(MapPoint mapPoint)
    {
    }
  }
}
