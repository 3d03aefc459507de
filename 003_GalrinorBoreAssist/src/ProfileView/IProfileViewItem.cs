using SkiaSharp;

namespace Galrinor.BoreAssist.ProfileView
{
  /// <summary>
  /// An item on the profile view that can be tapped and selected.
  /// </summary>
  public interface IProfileViewItem
  {
    string Id();

    string Name();

    bool InHitArea(SKPoint hit);

    /// <summary>
    /// Returns the bore model item this view item draws.
    /// </summary>
    object GetBoreItemParent();

    /// <summary>
    /// Calculate the distance in foot and depth space from the point given to the current selected point
    /// </summary>
    /// <param name="x">X is in foot space</param>
    /// <param name="y">Y is in skia space</param>
    /// <returns>The distance in SkiaSpace</returns>
    double GetCartesianDistance(double x, double y);
  }
}
