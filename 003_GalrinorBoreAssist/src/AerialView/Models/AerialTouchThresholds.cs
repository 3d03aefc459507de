namespace Galrinor.BoreAssist.AerialView.Models
{
  /// <summary>
  /// Thresholds for telling taps, drags and rotations apart in gestures.
  /// </summary>
  public class AerialTouchThresholds
  {
    /// <summary>
    /// Threshold for determining when a Tap gesture has occured
    /// </summary>
    public double Tap { get; set; }

    /// <summary>
    /// Threshold for determining when a Drag gesture has occured
    /// </summary>
    public double Drag { get; set; }

    /// <summary>
    /// Threshold for determining when an obstacle has been rotated
    /// </summary>
    public double ObstacleRotate { get; set; }
  }
}
