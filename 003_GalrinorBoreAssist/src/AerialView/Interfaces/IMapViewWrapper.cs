using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.UI;
using System;
using System.Threading.Tasks;
using Galrinor.BoreAssist.AerialView.Models;

namespace Galrinor.BoreAssist.AerialView.Interfaces
{
  /// <summary>
  /// Thin layer over the map view so the state managers can be used without the UI control.
  /// </summary>
  public interface IMapViewWrapper
  {
    /// <summary>
    /// Start the editor to manipulate the graphic.
    /// </summary>
    /// <param name="editingGraphic"></param>
    /// <returns></returns>
    Task<Geometry> StartRotationSketchEditor(Graphic editingGraphic, EventHandler<GeometryChangedEventArgs> changedEventHandler);

    /// <summary>
    /// Back to selection mode
    /// </summary>
    void StopSketchEditor();

    /// <summary>
    /// Disable panning during drags so the map stays still while a graphic is moved.
    /// </summary>
    void DisablePan();
    void EnablePan();
    Task<bool> SetViewpointGeometryAsync(Geometry geometry);
    /// <summary>
    /// Returns the graphic under a screen position.
    /// </summary>
    Task<Graphic> NamedGraphic(Point2D position);
    MapPoint ToMapPoint(Point2D point);
    Point2D ToScreenPoint(MapPoint mapPoint);
  }
}
