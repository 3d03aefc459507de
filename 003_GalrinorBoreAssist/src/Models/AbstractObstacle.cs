/*
 * Base for map obstacles that keep a center Location and a list of vertex Locations in latitude
 * and longitude. Setting Location drags every vertex by the same latitude and longitude change, so
 * the shape moves as one piece. CenterPointOn and UpdateCenterPoint convert between that map
 * position and a point relative to a BorePath, and store the vertical placement as Depth below the
 * bore's topography. Rotate turns the vertices about the center by distance and bearing. The base
 * Scale only re-centers Location on the vertex average and leaves the vertices where they are.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galrinor.BoreAssist.Services;

namespace Galrinor.BoreAssist.Models
{
    public abstract class AbstractObstacle : IObstacle
    {
        private Location _location;

        public string Id { get; set; }
        public string Label { get; set; }
        public double Height { get; set; }
        public abstract ObstacleType Type { get; }
        public abstract double Length { get; set; }
        public abstract double Width { get; set; }
        public Location Location
        {
            get { return _location; }
            set
            {
                // While no Location is set yet, the value is only stored. Later assignments shift
                // the vertices: moving from latitude 41.0 to 41.5 adds 0.5 to each vertex
                // latitude.
                if (Location != null)
                {
                    var originalLatitude = Location.Latitude;
                    var originalLongitude = Location.Longitude;
                    var deltaLat = value.Latitude - originalLatitude;
                    var deltaLong = value.Longitude - originalLongitude;

                    Vertices.ForEach(v =>
                    {
                        v.Latitude += deltaLat;
                        v.Longitude += deltaLong;
                    });
                }
                _location = value;
            }
        }
        public string Color { get; set; }
        public string ColorHex { get; set; }
        public string Comments { get; set; }
        public double? GpsAccuracy { get; set; }
        public double? ElevationAccuracy { get; set; }
        public double Depth { get; set; }
        public List<Location> Vertices { get; set; } = new List<Location>();

        public AbstractObstacle()
        {
            Id = Guid.NewGuid().ToString();
        }

        public Point3D CenterPointOn(BorePath referenceBore)
        {
            var cs = new CoordinateService();
            var centerPoint = cs.GetPoint3DFromLocation(referenceBore, Location);
            centerPoint.X = Math.Round(centerPoint.X, 7);
            centerPoint.Z = Math.Round(centerPoint.Z, 7);

            var surfaceHeight = referenceBore.GetTopographyHeight(centerPoint.X);
            // Y is the ground height at the center's distance minus Depth, so ground height 2 and
            // depth 5 give a Y of -3.
            centerPoint.Y = surfaceHeight - Depth;

            return centerPoint;
        }

        public void UpdateCenterPoint(BorePath referenceBore, Point3D centerPoint)
        {
            var cs = new CoordinateService();
            Location = cs.GetLocationFromPoint3D(referenceBore, centerPoint);
            var surfaceHeight = referenceBore.GetTopographyHeight(centerPoint.X);
            // Depth is kept relative to the ground at X, so later topography edits change the Y
            // that CenterPointOn returns.
            Depth = surfaceHeight - centerPoint.Y;
        }

        public void Rotate(double degrees)
        {
            this.Vertices = Vertices.Select(v => RotateVertice(v, degrees)).ToList();
        }

        /// <summary>
        /// Keeps the vertex's distance from Location and adds degrees to its bearing, so the vertex
        /// turns about the center.
        /// </summary>
        public Location RotateVertice(Location vertice, double degrees)
        {
            var cs = new CoordinateService();
            var distanceFromCenter = cs.GetDistanceBetweenPoints(Location, vertice);
            var distanceBearing = cs.GetBearingBetweenPoints(Location, vertice) + degrees;
            return cs.GetLocationAlongBearing(Location, distanceFromCenter, distanceBearing);
        }

        public virtual void Scale(double distance, double bearing)
        {
            UpdateCenterPoint(distance, bearing);
        }

        /// <summary>
        /// distance and bearing are not used here. _location is written directly so the Location
        /// setter does not shift the vertices. With no vertices, both averages are 0/0, which is
        /// NaN.
        /// </summary>
        private void UpdateCenterPoint(double distance, double bearing)
        {
            var latSum = 0.0;
            var lonSum = 0.0;
            foreach (var v in Vertices)
            {
                latSum += v.Latitude;
                lonSum += v.Longitude;
            }

            _location = new Location
            {
                Latitude = latSum / Vertices.Count,
                Longitude = lonSum / Vertices.Count
            };
        }
    }
}
