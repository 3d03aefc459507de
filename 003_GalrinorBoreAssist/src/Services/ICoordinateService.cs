/*
 * Converts between geographic locations, a bore path's 3D points and map points. It also measures
 * the distance and bearing between two locations.
 */
using System;
using System.Collections.Generic;
using Esri.ArcGISRuntime.Geometry;
using MoreLinq;
using UnitsNet.Units;
using Galrinor.BoreAssist.Calc;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.Services
{
  public interface ICoordinateService
  {
    Double GetDistanceBetweenPoints(Location start, Location end);

    /// <summary>
    /// AerialScaleHandle treats this result as degrees, comparing it against 135 and 315.
    /// </summary>
    Double GetBearingBetweenPoints(Location start, Location end);

    Location GetLocationStraightEastFromLocation(Location location, Double distance);

    Location GetLocationFromPoint3D(BorePath path, Point3D point);


    Point3D GetPoint3DFromLocation(BorePath path, Location location);

    List<MapPoint> GetMapPointsFromPoint3DList(BorePath path, IEnumerable<Point3D> points);
  }
}
