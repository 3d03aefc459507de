/*
 * Converts between geographic locations and a flat frame laid along a bore, handing the geodesic
 * work to an ICoordinateMath. In that frame X runs from the path's start location toward its end
 * location, and Z is the sideways offset. Because bearings grow clockwise from north, positive Z
 * lies to the right when facing along the path. GetLocationFromPoint3D and GetPoint3DFromLocation
 * undo each other, using the forward and inverse Vincenty formulas. The fixed-direction helpers
 * just call GetLocationAlongBearing with a compass bearing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Esri.ArcGISRuntime.Geometry;
using Galrinor.BoreAssist.Calc;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.Services
{
    public class CoordinateService : ICoordinateService
    {
        /// <summary>
        /// Compass bearings in degrees, clockwise from north, used by the straight-line helpers.
        /// </summary>
        private const int straightNorth = 0;
        private const int straightSouth = 180;
        private const int straightEast = 90;
        private const int straightWest = 270;

        /// <summary>
        /// Settable, so another ICoordinateMath can replace the default created in the constructor.
        /// </summary>
        public ICoordinateMath CoordinateMath { get; set; }

        public CoordinateService()
        {
            CoordinateMath = new CoordinateMath();
        }

        public double GetDistanceBetweenPoints(Location start, Location end)
        {
            // InverseVincentyFormula yields a (distance, bearing) pair; this method keeps the
            // distance and the next one keeps the bearing.
            var (distance, _) = CoordinateMath.InverseVincentyFormula(start, end);
            return distance;
        }

        public double GetBearingBetweenPoints(Location start, Location end)
        {
            var (_, bearing) = CoordinateMath.InverseVincentyFormula(start, end);
            return bearing;
        }

        public Location GetLocationStraightEastFromLocation(Location location, double distance)
        {
            return GetLocationAlongBearing(location, distance, straightEast);
        }

        public Location GetLocationStraightWestFromLocation(Location location, double distance)
        {
            return GetLocationAlongBearing(location, distance, straightWest);
        }

        public Location GetLocationStraightNorthFromLocation(Location location, double distance)
        {
            return GetLocationAlongBearing(location, distance, straightNorth);
        }

        public Location GetLocationStraightSouthFromLocation(Location location, double distance)
        {
            return GetLocationAlongBearing(location, distance, straightSouth);
        }

        public Location GetLocationAlongBearing(Location location, double distance, double bearing)
        {
            var (latitude, longitude) = CoordinateMath.VincentyFormula(location, bearing, distance);

            return new Location
            {
                Latitude = latitude,
                Longitude = longitude
            };
        }

        /// <summary>
        /// The point's Y is ignored; only X and Z place it on the ground.
        /// </summary>
        public Location GetLocationFromPoint3D(BorePath path, Point3D point)
        {
            var bearing = GetBearingBetweenPoints(path.StartLocation, path.EndLocation);
            // The point's angle off the bore axis is added to the path bearing, and its
            // straight-line distance from the start is used. For example, X 3 and Z 4 give a
            // distance of 5 and an offset of about 53.13 degrees, so a path bearing of 90 becomes
            // about 143.13.
            var bearingOffset = System.Math.Atan2(point.Z, point.X).ToDegrees();
            bearing += bearingOffset;
            var distance = GetHypotenuse(point.X, point.Z);
            var (latitude, longitude) = CoordinateMath.VincentyFormula(path.StartLocation, bearing, distance);

            return new Location
            {
                Latitude = latitude,
                Longitude = longitude,
            };
        }

        /// <summary>
        /// The path bearing is recomputed on every call, and the returned point has only X and Z
        /// set.
        /// </summary>
        public Point3D GetPoint3DFromLocation(BorePath path, Location location)
        {
            var pathBearing = GetBearingBetweenPoints(path.StartLocation, path.EndLocation);
            var (distance, absoluteBearing) = CoordinateMath.InverseVincentyFormula(path.StartLocation, location);
            // This is the bearing relative to the bore axis. Cosine and sine then split the
            // distance into along-path X and sideways Z, reversing GetLocationFromPoint3D.
            var bearing = absoluteBearing - pathBearing;

            var x = distance * System.Math.Cos(bearing.ToRadians());
            var z = distance * System.Math.Sin(bearing.ToRadians());

            return new Point3D { X = x, Z = z };
        }

        private static double GetHypotenuse(double a, double b)
        {
            return System.Math.Sqrt(a * a + b * b);
        }

        /// <summary>
        /// MapPoint takes longitude as x and latitude as y, in WGS84. Each point pays for a fresh
        /// path-bearing computation inside GetLocationFromPoint3D.
        /// </summary>
        public List<MapPoint> GetMapPointsFromPoint3DList(BorePath bore, IEnumerable<Point3D> pointList)
        {
            return pointList
                .Select(point => GetLocationFromPoint3D(bore, point))
                .Select(location => new MapPoint(location.Longitude, location.Latitude, SpatialReferences.Wgs84))
                .ToList();
        }
    }
}
