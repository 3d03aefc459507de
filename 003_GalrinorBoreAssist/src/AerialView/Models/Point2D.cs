/*
 * Immutable screen point with value equality: the operators, Equals and the hash all compare X and
 * Y, so a default point equals one built at (0, 0).
 */
using System;

namespace Galrinor.BoreAssist.AerialView.Models
{
  /// <summary>
  /// A screen point in device-independent units; the default value means "never set".
  /// </summary>
  public struct Point2D : IEquatable<Point2D>
  {
    public Point2D(double x, double y)
    {
      X = x;
      Y = y;
    }

    public double X { get; }

    public double Y { get; }

    public bool Equals(Point2D other) => X.Equals(other.X) && Y.Equals(other.Y);

    public override bool Equals(object obj) => obj is Point2D other && Equals(other);

    /// <summary>
    /// Multiplying X's hash by 397 before the XOR keeps (a, b) and (b, a) from always sharing a
    /// hash.
    /// </summary>
    public override int GetHashCode() => (X.GetHashCode() * 397) ^ Y.GetHashCode();

    public static bool operator ==(Point2D left, Point2D right) => left.Equals(right);

    public static bool operator !=(Point2D left, Point2D right) => !left.Equals(right);

    public override string ToString() => $"({X}, {Y})";
  }
}
