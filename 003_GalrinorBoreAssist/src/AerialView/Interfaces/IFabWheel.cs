using Galrinor.BoreAssist.AerialView.Models;

namespace Galrinor.BoreAssist.AerialView.Interfaces
{
  /// <summary>
  /// A floating action wheel shown over the map.
  /// </summary>
  public interface IFabWheel
  {
    bool IsVisible { get; set; }

    /// <summary>
    /// If all the commands have been populated or not.
    /// </summary>
    bool EventsPopulated { get; }

    void ShowWheel();

    void HideWheel();

    /// <summary>
    /// Center on the point given. Will move any open wheels to the new point or move it off screen.
    /// </summary>
    void CenterWheelOnPoint(Point2D point);
  }
}
