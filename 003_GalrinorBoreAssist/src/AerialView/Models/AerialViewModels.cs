/*
 * Capabilities that aerial map items can offer: scaling between two map points, removal and
 * relocation, and dragging.
 */
using Esri.ArcGISRuntime.Geometry;

namespace Galrinor.BoreAssist.AerialView.Models
{
  public interface IAerialScalable
  {
    void Scale(MapPoint scaleFrom, MapPoint scaleTo);
  }

  public interface IAerialSelectable
  {
    void Remove();

    void Update(MapPoint mapPoint);
  }

  public interface IAerialMovable
  {
    void Move(MapPoint fromPoint, MapPoint toPoint);
  }
}
