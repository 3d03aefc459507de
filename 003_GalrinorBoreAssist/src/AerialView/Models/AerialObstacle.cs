/*
 * Wraps an obstacle together with its worksite so the aerial view can remove it or reposition it
 * through IAerialSelectable.
 */
using Esri.ArcGISRuntime.Geometry;
using System.Linq;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.AerialView.Models
{
  public class AerialObstacle : IAerialSelectable
  {
    public IObstacle Obstacle;
    private Worksite _worksite;

    public AerialObstacle(IObstacle obstacle, Worksite worksite)
    {
      Obstacle = obstacle;
      _worksite = worksite;
    }

    public void Remove()
    {
      _worksite.Obstacles.Remove(Obstacle);
    }

    public void Update(MapPoint mapPoint)
    {
      // Update finds the obstacle by Id in the worksite list. If there is no match, nothing moves.
      // If there is a match, the field is rebound to the worksite's own instance.
      var selectedObstacle = _worksite.Obstacles.FirstOrDefault(o => o.Id == Obstacle.Id);
      if (selectedObstacle != null)
      {
        selectedObstacle.Location = new Location(mapPoint);
        Obstacle = selectedObstacle;
      }
    }
  }
}
