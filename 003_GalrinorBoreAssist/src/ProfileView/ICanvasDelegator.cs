using SkiaSharp;

namespace Galrinor.BoreAssist.ProfileView
{
  /// <summary>
  /// A SkiaSharp Canvas Wrapper that provides control over an Orientation matrix
  /// to make drawing the canvas easier. For example provides the ability to flip the x
  /// axis across a point.
  /// </summary>
  public interface ICanvasDelegator
  {
    /// <summary>
    /// Scale the current Canvas scaling matrix by a uniform scale around the starting point.
    /// This is also used to zoom about a point.
    /// </summary>
    void Scale(float scale);

    /// <summary>
    /// Draw a Skia path on the underlying canvas after it has been transformed into its to drawing system
    /// </summary>
    void DrawPath(SKPath path, SKPaint paint);

    /// <summary>
    /// Draw a Skia oval on the underlying canvas after it has been transformed into its to drawing system
    /// </summary>
    /// <param name="xRadius">Radius along the x axis</param>
    /// <param name="yRadius">Radius along the y axis</param>
    void DrawOval(float x, float y, float xRadius, float yRadius, SKPaint paint);

    /// <summary>
    /// Draw the string using the text paint at the location of the point
    /// </summary>
    void DrawText(string text, SKPoint point, SKPaint paint);

    /// <summary>
    /// Clear the virtual plane of Orientation Matrix
    /// </summary>
    void Clear(SKColor color);
  }

  /// <summary>
  /// Non Member Interface for retreiving code delegator hiding dependency
  /// on the canvas
  /// </summary>
  public interface ICanvasDelegatorProvider
  {
    /// <summary>
    /// Wraps the given canvas in a delegator.
    /// </summary>
    ICanvasDelegator Delegator(SKCanvas canvas);
  }
}
