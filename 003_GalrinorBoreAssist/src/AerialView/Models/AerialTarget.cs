/*
 * Lets the aerial view remove a target point from the worksite's selected bore, or move the target
 * to a chosen map point.
 */
using Esri.ArcGISRuntime.Geometry;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.Services;

namespace Galrinor.BoreAssist.AerialView.Models
{
  public class AerialTarget : IAerialSelectable
  {
    public readonly TargetPoint Target;
    private readonly Worksite worksite;

    public AerialTarget(TargetPoint target, Worksite worksite)
    {
      Target = target;
      this.worksite = worksite;
    }

    public void Remove()
    {
      worksite.SelectedBore.RemoveTargetPoint(Target);
    }

    public void Update(MapPoint mapPoint)
    {
      // The target is unlinked from the selected bore before it is moved.
      TargetPointLinkingService.Unlink(Target, worksite.SelectedBore);

      var coordinateService = new CoordinateService();
      var updatedTarget = coordinateService.GetPoint3DFromLocation(worksite.SelectedBore, new Galrinor.BoreAssist.Models.Location(mapPoint));
      // Keeps the target's height relative to the ground. A target at Y 95, where topography was
      // 100, moved to a spot where topography is 102 gets a new Y of 97.
      updatedTarget.Y = Target.Y + worksite.SelectedBore.GetTopographyHeight(updatedTarget.X) - worksite.SelectedBore.GetTopographyHeight(Target.X);
      worksite.SelectedBore.MoveTarget(Target, updatedTarget);
    }
  }
}
