/*
 * Touch input on the aerial map is modelled as swappable states: Press, Release and Move each
 * yield an IAerialMapStateManager asynchronously, which a caller can keep as the handler for the
 * next input. The factory builds each state from what that state works on, such as a graphic, an
 * obstacle, a point or a toast display.
 */
using System.Threading.Tasks;
using Galrinor.BoreAssist.AerialView.Models;
using Galrinor.BoreAssist.AerialView.StateManagers;

namespace Galrinor.BoreAssist.AerialView.Interfaces
{
  public interface IAerialMapStateManager
  {
    Task<IAerialMapStateManager> Press(Point2D point);

    Task<IAerialMapStateManager> Release(Point2D point);

    Task<IAerialMapStateManager> Move(Point2D point);

    void ClearState();
  }

  public interface IAerialMapStateManagerFactory
  {
    IAerialMapStateManager BaseMapAerialStateManager();

    AerialEditWheelState OpenEditFabState(Esri.ArcGISRuntime.UI.Graphic graphic, Point2D currentPoint);

    IAerialMapStateManager RotatingObstacleStateManager(Esri.ArcGISRuntime.UI.Graphic graphic);

    IAerialMapStateManager ScaleObjectStateManager(AerialObstacle obstacle);

    /// <summary>
    /// The add-utility and add-target states also receive a resetStateManager callback along with
    /// their starting point.
    /// </summary>
    IAerialMapStateManager AddUtilityStateManager(Point2D startPoint, System.Action resetStateManager);

    IAerialMapStateManager AddTargetStateManager(Point2D targetPoint, System.Action resetStateManager);

    IAerialMapStateManager AddMetaDataStateManager(IToastDisplay toastDisplay, WorksiteMetadataType metaDataType);
  }
}
