/*
 * Turns a drag on an obstacle's scale handle into a scale distance for IObstacle.Scale, creating a
 * new CoordinateService on every call.
 */
using Esri.ArcGISRuntime.Geometry;
using System;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.Services;

namespace Galrinor.BoreAssist.AerialView.Models
{
  public class AerialScaleHandle : IAerialScalable
  {
    private readonly double _bearing;

    public IObstacle Obstacle { get; }

    public AerialScaleHandle(IObstacle obstacle, double bearing)
    {
      Obstacle = obstacle;
      _bearing = bearing;
    }

    public void Scale(MapPoint scaleFrom, MapPoint scaleTo)
    {
      var coordinateService = new CoordinateService();

      Galrinor.BoreAssist.Models.Location scaleFromLocation = new Galrinor.BoreAssist.Models.Location(scaleFrom);
      Galrinor.BoreAssist.Models.Location scaleToLocation = new Galrinor.BoreAssist.Models.Location(scaleTo);

      if (Obstacle.Type == ObstacleType.Rectangle)
      {
        // Rectangles project the drag onto the handle's bearing. For example, dragging 10 m at
        // bearing 60 on a handle at bearing 0 gives cos(60°)·10 = 5. Taking the absolute
        // difference causes no trouble across north, because cos(340°) equals cos(20°).
        double scaleAngle = Math.Abs(coordinateService.GetBearingBetweenPoints(scaleFromLocation, scaleToLocation) - _bearing) * Math.PI / 180.0;
        double distance = coordinateService.GetDistanceBetweenPoints(scaleFromLocation, scaleToLocation);
        double scaleDistance = Math.Cos(scaleAngle) * distance;
        Obstacle.Scale(scaleDistance, _bearing);
      }
      else
      {
        double distance = coordinateService.GetDistanceBetweenPoints(scaleToLocation, scaleFromLocation);
        double bearing = coordinateService.GetBearingBetweenPoints(scaleFromLocation, scaleToLocation);
        // Other shapes use the full drag length. It is negated when the drag bearing lies strictly
        // between 135 and 315 degrees, so a bearing of 200 gives a negative distance. These shapes
        // are passed bearing 0.
        if (135 < bearing && bearing < 315)
        {
          distance *= -1;
        }
        Obstacle.Scale(distance, 0);
      }
    }
  }
}
