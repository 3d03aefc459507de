/*
 * Describes a worksite obstacle by its size, map location, vertices, colour and accuracy. It lets
 * callers scale the obstacle or place its centre relative to a bore path.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Galrinor.BoreAssist.Models
{
  public interface IObstacle
  {
    string Id { get; set; }

    string Label { get; set; }

    ObstacleType Type { get; }

    double Height { get; set; }

    double Length { get; set; }

    double Width { get; set; }

    Location Location { get; set; }

    string Color { get; set; }

    string ColorHex { get; set; }

    string Comments { get; set; }

    double? GpsAccuracy { get; set; }

    double? ElevationAccuracy { get; set; }

    Point3D CenterPointOn(BorePath referenceBore);

    void UpdateCenterPoint(BorePath referenceBore, Point3D centerPoint);

    double Depth { get; set; }

    List<Location> Vertices { get; set; }

    /// <summary>
    /// AerialScaleHandle passes the handle's bearing for rectangles and bearing 0 for every other
    /// obstacle type.
    /// </summary>
    void Scale(double distance, double bearing);
  }
}
