using SkiaSharp;
using System.Collections.Generic;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.ProfileView
{
  public interface IPointConverter
  {
    /// <summary>
    /// Scale to make the bore fit in view, fixes changes in scaling due to zoom or pan in x around y scale.
    /// </summary>
    /// <param name="worksite"></param>
    void ResetYScaling(Worksite worksite);

    /// <summary>
    /// Zoom in or out around x coordinate on skia canvas
    /// </summary>
    void Zoom(float zoomDelta, double xPosition);

    /// <summary>
    /// Move both sets of x axes
    /// </summary>
    void Pan(double xDelta);

    /// <summary>
    /// The Skia point for the bore origin.
    /// </summary>
    SKPoint ZeroPoint();

    /// <summary>
    /// Bore site into skia sharps points
    /// </summary>
    SKPoint ToSkPoint(Point3D point);

    /// <summary>
    /// Convert skiaSharp Points to foot/bore sites
    /// </summary>
    Point3D ToBorePathPoint(SKPoint point);

    /// <summary>
    /// Get's the depth of the bore at the SK Point specified
    /// </summary>
    double GetBoreDepthAtSKPoint(BorePath path, SKPoint point);

    /// <summary>
    /// Calculate the depth behind or in front of the point given
    /// </summary>
    double GetDepthFromCenterLine(BorePath path, double boreX, double depthRelativeToTopography);

    /// <summary>
    /// For drawing a backdrop grid at a regular elevation interval
    /// </summary>
    IEnumerable<HorizontalGridLine> ElevationLines(BorePath borePath);

    /// <summary>
    /// Convert length in X direction in Skia coordinates to foot measurements.
    /// </summary>
    float ConvertLengthX(float length);

    /// <summary>
    /// Convert length in Y direction in Skia coordinates to foot measurements.
    /// </summary>
    float ConvertLengthY(float length);

    /// <summary>
    /// All the X position grid lines on the profile view
    /// </summary>
    List<VerticalGridLine> XScaleMarks(BorePath bore);

    /// <summary>
    /// Used to determine how the SK bore path points should be scaled to make them readable
    /// </summary>
    void SetCanvasScale(SKSize size);
  }
}
