using SkiaSharp;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.ProfileView
{
  /// <summary>
  /// Protocol used to implement drag behaviors while a Drag Gesture occurs.
  /// Statefull, must call end drag to close and cleanup the current drag operation.
  /// </summary>
  public interface IDraggable
  {
    /// <summary>
    /// Identifies the item that is being dragged.
    /// </summary>
    string Id();

    void OnDrag(SKPoint screenPoint, Point3D newPoint, Worksite worksite);

    /// <summary>
    /// Must be called to finish each drag.
    /// </summary>
    void OnDragRelease();
  }
}
