using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.UI;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.AerialView
{
  /// <summary>
  /// Provides access to the overlays on an aerial view.
  /// </summary>
  public interface IAerialViewOverlayService
  {
    #region Property

    /// <summary>
    /// Overlay for the bore centerline
    /// </summary>
    GraphicsOverlay CenterlineOverlay { get; }

    /// <summary>
    /// Overlay for the job site startNode and endNode waypoints
    /// </summary>
    GraphicsOverlay StartEndOverlay { get; }

    /// <summary>
    /// Overlay for the generate downhill rod path
    /// </summary>
    GraphicsOverlay BorePathOverlay { get; }

    /// <summary>
    /// Overlay of utilities
    /// </summary>
    GraphicsOverlay UtilityOverlay { get; }

    /// <summary>
    /// Overlay of target waypoints
    /// </summary>
    GraphicsOverlay TargetOverlay { get; }

    /// <summary>
    /// Overlay of obstacles
    /// </summary>
    GraphicsOverlay ObstacleOverlay { get; }

    /// <summary>
    /// Overlay that renders annotations
    /// </summary>
    GraphicsOverlay AnnotationOverlay { get; }

    /// <summary>
    /// Overlay that renders pin points 
    /// </summary>
    GraphicsOverlay PinpointOverlay { get; set; }

    /// <summary>
    /// Overlay that renders tie down 
    /// </summary>
    GraphicsOverlay TieDownOverlay { get; set; }

    /// <summary>
    /// Overlay for the scale handles attached to the obstacles
    /// </summary>
    GraphicsOverlay ScaleHandleOverlay { get; set; }

    /// <summary>
    /// Holds short-lived graphics drawn while placing items; cleared with ClearTemporaryGraphic.
    /// </summary>
    GraphicsOverlay TemporaryGraphicOverlay { get; set; }
    #endregion

    #region Method

    /// <summary>
    /// Update the start location of bore and redraw the path and overlays.
    /// </summary>
    /// <param name="latitude"></param>
    /// <param name="longitude"></param>
    void UpdateStartLocation(double? latitude, double? longitude);

    /// <summary>
    /// Update the end location of bore and redraw the path and overlays.
    /// </summary>
    /// <param name="latitude"></param>
    /// <param name="longitude"></param>
    void UpdateEndLocation(double? latitude, double? longitude);

    /// <summary>
    /// Get the geometry associated with the currently rendered worksite
    /// </summary>
    /// <returns></returns>
    Geometry GetMapBoundingGeometry();

    /// <summary>
    /// Draw the downhill rod path and overbend points on the overlay
    /// </summary>
    /// <param name="rodPathMapPoints"></param>
    /// <param name="overbendPoints"></param>
    void DrawRodPath(List<MapPoint> rodPathMapPoints,
                     IEnumerable<OverbendPoints> overbendPoints,
                     List<HazardCollision> collisionPoints);

    /// <summary>
    /// Draw utility path on the overlay based on the latitude and longitude supplied
    /// </summary>
    /// <param name="utilityMapPoints"></param>
    /// <param name="type"></param>
    /// <returns>
    /// Graphics sketched on overlay
    /// </returns>
    List<Graphic> AddUtility(List<MapPoint> utilityMapPoints, UtilityType type);

    /// <summary>
    /// Draw utility path on the overlay based on the utility supplied
    /// </summary>
    /// <param name="utility"></param>
    /// <returns></returns>
    List<Graphic> AddUtility(Utility utility);

    /// <summary>
    /// Remove graphics from utility path overlay.
    /// </summary>
    /// <param name="graphics"></param>
    /// <returns></returns>
    void RemoveUtilityGraphics(List<Graphic> graphics);

    /// <summary>
    /// Draw target point on the overlay, and store new target point.
    /// </summary>
    /// <param name="targetLocation">The Latitude and Longitude of the target</param>
    /// <param name="newTarget">Any new target the user wants to keep</param>
    /// <returns>The Target Graphic added to the target overlay</returns>
    Graphic AddTargetPoint(Location targetLocation, TargetPoint newTarget);

    /// <summary>
    /// Remove target graphic from targets overlay.
    /// </summary>
    /// <param name="targetGraphic"></param>
    /// <returns></returns>
    void RemoveTargetGraphic(Graphic targetGraphic);

    /// <summary>
    /// Add obstacle to the obstacle overlay
    /// </summary>
    /// <param name="obstacle"></param>
    /// <returns></returns>
    Graphic AddObstacle(IObstacle obstacle);

    /// <summary>
    /// Highlight a graphic with a highlight symbol
    /// </summary>
    /// <param name="graphic"></param>
    void HighlightGraphic(Graphic graphic);

    /// <summary>
    /// Adds a single annotation to the annotation overlay.
    /// </summary>
    /// <param name="annotation"></param>
    void AddAnnotation(Annotation annotation);

    /// <summary>
    /// Add a pinpoint to the pinpoint overlay.
    /// </summary>
    /// <param name="pinpoint"></param>
    /// <returns></returns>
    Task AddPinpoint(Pinpoint pinpoint);

    /// <summary>
    /// Draws a tie down graphic on the tie down overlay 
    /// </summary>
    /// <param name="tieDown"></param>
    void AddTieDown(TieDown tieDown);

    /// <summary>
    /// Draws a temporary graphic on the temporary overlay and completes circle before clearing in next move. 
    /// </summary>
    /// <param name="nextLocation"></param>
    /// <param name="color"></param>
    void AddToTemporaryGraphic(Location nextLocation, Color color);

    /// <summary>
    /// Clears the TemporaryGraphicOverlay
    /// </summary>
    void ClearTemporaryGraphic();
    #endregion
  }
}
