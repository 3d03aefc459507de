using SkiaSharp;

namespace Galrinor.BoreAssist.ProfileView
{
  /// <summary>
  /// A grid line path with a label.
  /// </summary>
  public interface IGridLine : IPathItem
  {
    /// <summary>
    /// Paint used to draw label
    /// </summary>
    SKPaint TextPaint();

    /// <summary>
    /// String that will be drawn on screen
    /// </summary>
    string LabelText();

    /// <summary>
    /// Starting location in SKPath space
    /// </summary>
    SKPoint LabelStartPoint();
  }
}
