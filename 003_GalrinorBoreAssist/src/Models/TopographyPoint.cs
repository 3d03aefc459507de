using System;
using System.Linq;
using Newtonsoft.Json;
using Galrinor.BoreAssist.Exceptions;
using Galrinor.BoreAssist.Services;

namespace Galrinor.BoreAssist.Models
{
    /// <summary>
    /// Ties a surface elevation to its position along the bore and, when the bore has both GPS
    /// ends, to a map location.
    /// </summary>
    public class TopographyPoint
    {
        /// <summary>
        /// Gets or sets the relative <see cref="Point3D"/> of this <see cref="TopographyPoint"/>.
        /// <para>This is the distanceAlongCenter/Relative elevation data</para>
        /// </summary>
        public Point3D RelativeBorePoint { get; private set; }

        /// <summary>
        /// Gets or sets the absolute elevation of this <see cref="TopographyPoint"/>.
        /// </summary>
        public double Elevation;

        public string Id = Guid.NewGuid().ToString();

        /// <summary>
        /// Gets or sets the <see cref="Location"/> of this <see cref="TopographyPoint"/>.
        /// </summary>
        public Location GpsLocation { get; private set; }

        private readonly CoordinateService _coordinateService;

        /// <summary>
        /// Initializes a new instance of the <see cref="TopographyPoint"/>.
        /// </summary>
        /// <param name="relativeBore">The relativeBore we are going to create this topo on.</param>
        /// <param name="distanceAlongCenter">The perpendicular distanceAlongCenter of this topo from dead center.</param>
        /// <param name="elevation">The actual height of this topo.</param>
        public TopographyPoint(BorePath relativeBore, double distanceAlongCenter, double elevation)
        {
            this.Id = Guid.NewGuid().ToString();
            //If it is not the first topo point we now know that something is not defined correctly.
            if (distanceAlongCenter != relativeBore.Start.X && relativeBore.TopographyPoints.FirstOrDefault(t => t.RelativeBorePoint.X == relativeBore.Start.X) == null)
                throw new InvalidTopographyException();
            // Height is relative to that first point. Example: start 100, elevation 103 gives
            // height 3. The first point itself keeps its raw elevation.
            double height = distanceAlongCenter != relativeBore.Start.X ? -1 * (relativeBore.TopographyPoints.First(t => t.RelativeBorePoint.X == relativeBore.Start.X).Elevation - elevation) : elevation;
            var rodZ = relativeBore.GetRodByRodZAtDistance(distanceAlongCenter);
            RelativeBorePoint = new Point3D
            {
                X = distanceAlongCenter,
                Y = height,
                Z = rodZ
            };
            Elevation = elevation;
            // Without both bore ends there is no map position, so GpsLocation and the coordinate
            // service stay null.
            if (relativeBore.StartLocation != null && relativeBore.EndLocation != null)
            {
                this._coordinateService = new CoordinateService();
                GpsLocation = this._coordinateService.GetLocationFromPoint3D(relativeBore, RelativeBorePoint);
            }
        }

        /// <summary>
        /// Initializes an instance of <see cref="TopographyPoint"/> used for internal copying
        /// </summary>
        /// <param name="relativePoint"></param>
        /// <param name="gpsLocation"></param>
        /// <param name="elevation"></param>
        private TopographyPoint(Point3D relativePoint, Location gpsLocation, double elevation)
        {
            _coordinateService = new CoordinateService();

            RelativeBorePoint = relativePoint;
            GpsLocation = gpsLocation;
            Elevation = elevation;
        }

        /// <summary>
        /// Generates a topography point with different c# value references
        /// </summary>
        /// <returns></returns>
        public TopographyPoint DeepCopy()
        {
            return new TopographyPoint(new Point3D
            {
                X = RelativeBorePoint.X,
                Y = RelativeBorePoint.Y,
                Z = RelativeBorePoint.Z,
            },
            GpsLocation?.DeepCopy(),
            Elevation);
        }

        /// <summary>
        /// Updates the relative position of this <see cref="TopographyPoint"/>.
        /// </summary>
        /// <param name="relativeBore">The relativeBore this topo belongs to.</param>
        /// <param name="newPoint"> The new <see cref="Point3D"/> for this topo</param>
        public void UpdateRelativePosition(BorePath relativeBore, Point3D newPoint)
        {
            //Keeping the x value the same at the first topo is invariant.
            newPoint.X =
                Math.Abs(newPoint.X - RelativeBorePoint.X) >= 0.001 ? newPoint.X : RelativeBorePoint.X;
            RelativeBorePoint = newPoint;
            // Elevation is measured back from the bore start. Example: start 100, Y 3 gives 103.
            Elevation = relativeBore.StartElevation + newPoint.Y;
            RelativeBorePoint.Z = relativeBore.GetRodByRodZAtDistance(newPoint.X);
            // Null without both bore ends, as in the constructor.
            GpsLocation = this._coordinateService?.GetLocationFromPoint3D(relativeBore, RelativeBorePoint);
        }
    }
}
