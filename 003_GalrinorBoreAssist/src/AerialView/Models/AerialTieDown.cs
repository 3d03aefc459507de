/*
 * Lets the aerial view remove a tie down from its worksite or drag the whole tie down across the
 * map.
 */
using Esri.ArcGISRuntime.Geometry;
using System;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.AerialView.Models
{
  public class AerialTieDown : IAerialSelectable, IAerialMovable
  {
    public readonly TieDown TieDown;

    private readonly Worksite _worksite;

    public AerialTieDown(TieDown tieDown, Worksite worksite)
    {
      TieDown = tieDown;
      _worksite = worksite;
    }

    public void Remove()
    {
      _worksite.TieDowns.Remove(TieDown);
    }

    [Obsolete("Not implemented yet", true)]
    public void Update(MapPoint mapPoint)
    {
    }

    public void Move(MapPoint fromPoint, MapPoint toPoint)
    {
      var toLocation = new Location(toPoint);
      var fromLocation = new Location(fromPoint);

      // Both ends shift by the same latitude and longitude deltas, so the tie down keeps its
      // shape. Dragging from (40.000, -105.000) to (40.001, -105.002) moves each end by +0.001 and
      // -0.002.
      double latitudeDelta = toLocation.Latitude - fromLocation.Latitude;
      double longitudeDelta = toLocation.Longitude - fromLocation.Longitude;

      TieDown.StartLocation.Move(latitudeDelta, longitudeDelta);
      TieDown.EndLocation.Move(latitudeDelta, longitudeDelta);
    }
  }
}
