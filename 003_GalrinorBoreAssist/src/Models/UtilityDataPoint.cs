/*
 * Stores a utility point as a GPS location plus a depth below the topography, and converts it to
 * and from a bore's relative 3D frame. Because the point keeps depth rather than an absolute
 * height, PointOn recomputes Y from the bore's current topography.
 */
using System;
using Newtonsoft.Json;
using Galrinor.BoreAssist.Services;

namespace Galrinor.BoreAssist.Models
{
    public class UtilityDataPoint
    {
        public Location Location { get; set; }

        public double? GpsAccuracy { get; set; }

        public double? ElevationAccuracy { get; set; }

        /// <summary>
        /// Gets or sets the depth of the utility from the the topography
        /// </summary>
        public double Depth { get; set; }

        public string Id { get; }

        public UtilityDataPoint(Location location)
        {
            this.Id = Guid.NewGuid().ToString();
            this.Location = location;
        }

        public UtilityDataPoint(BorePath referenceBore, Point3D point)
        {
            this.Id = Guid.NewGuid().ToString();
            UpdateLocation(referenceBore, point);
        }

        public Point3D PointOn(BorePath referenceBore)
        {
            var coordinateSvc = new CoordinateService();

            var point = coordinateSvc.GetPoint3DFromLocation(referenceBore, Location);

            // X and Z are rounded to 7 places; Y is not rounded because it is derived next.
            point.X = Math.Round(point.X, 7);
            point.Z = Math.Round(point.Z, 7);

            var topoHeight = referenceBore.GetTopographyHeight(point.X);

            point.Y = topoHeight - Depth;

            return point;
        }

        public void UpdateLocation(BorePath referenceBore, Point3D point)
        {
            var coordinateSvc = new CoordinateService();

            Location = coordinateSvc.GetLocationFromPoint3D(referenceBore, point);

            var topoHeight = referenceBore.GetTopographyHeight(point.X);

            // For example, a topography height of 10 at X with point Y of 7 gives Depth 3, and
            // PointOn later returns Y = 10 - 3 = 7.
            Depth = topoHeight - point.Y;
        }
    }
}
