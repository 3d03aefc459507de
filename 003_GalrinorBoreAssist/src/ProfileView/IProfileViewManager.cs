using SkiaSharp;
using System.Collections.Generic;
using Galrinor.BoreAssist.Dtos;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.ProfileView
{
  public interface IProfileViewManager
  {
    /// <summary>
    /// Main drawing function. Orchestrate all the sub drawers.
    /// </summary>
    void DrawBore(SKSize size, SKCanvas canvas);

    /// <summary>
    /// Main drawing function. Orchestrate all the sub drawers.
    /// </summary>
    void DrawBore(SKCanvas canvas);

    /// <summary>
    /// Converts a canvas point into bore coordinates.
    /// </summary>
    Point3D ToBorePathPoint(SKPoint point);

    void Zoom(float zoomDelta, double xPosition);

    void Pan(double xDelta);

    IEnumerable<RodTableValues> GetRodTableValues();

    double GetBoreDepthAtSKPoint(SKPoint point);

    double GetDepthFromCenterLine(BorePath bore, double boreX, double depthRelativeToTopography);

    /// <summary>
    /// Returns the item under the tap.
    /// </summary>
    IProfileViewItem Tap(double x, double y);

    /// <summary>
    /// Returns whether an item was dragged.
    /// </summary>
    bool OnDrag(SKPoint point);

    void OnDragRelease();

    /// <summary>
    /// Clears the current selection.
    /// </summary>
    void DeselectItem();
  }
}
