/*
 * Drawing and editing of the worksite on the aerial map sit behind one interface. It exposes the
 * overlays and the bounding geometry, and it keeps a utility under construction as a list of map
 * points that the StartAddUtility, ContinueAddUtility and RemoveInProgressUtility methods work on.
 */
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.UI;
using System.Collections.Generic;
using System.Drawing;

namespace Galrinor.BoreAssist.AerialView.Interfaces
{
  public interface IAerialViewManager
  {
    Geometry MapBoundingGeometry { get; }

    List<MapPoint> InProgressUtilityPoints { get; }

    List<GraphicsOverlay> Overlays { get; }

    bool IsAddingUtility { get; }

    void DrawWorksite();

    void StartAddUtility(MapPoint mapPoint);

    void RemoveInProgressUtility();

    void ContinueAddUtility(MapPoint nextUtilityPoint);

    void UpdateStartPoint(MapPoint newStartMapPoint);

    void UpdateEndPoint(MapPoint newEndMapPoint);

    void StartAddTarget(MapPoint mapPoint);

    void RemoveInProgressTarget();

    void UpdateObstacle(Graphic editingGraphic);

    void ShowScaleHandles(string graphicId);

    void HideScaleHandles();

    void AddToTemp(MapPoint mapPoint, Color color);

    void ClearTempGraphic();
  }
}
