/*
 * Keeps a rectangular obstacle as four corner Locations around a center Location, ordered
 * top-left, top-right, bottom-right, bottom-left going by the getters' comments. Width is measured
 * along the 0–1 edge and Length along the 1–2 edge, both through CoordinateService. Setting either
 * size on an empty shape lays down a zero-thickness strip through the center, and setting the
 * other one then spreads the coincident corner pairs apart to form the rectangle. Once both sizes
 * exist, each setter resizes one pair of opposite edges about their midpoints, so the edge
 * directions are kept. Scale moves a single edge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Galrinor.BoreAssist.Services;

namespace Galrinor.BoreAssist.Models
{
    /// <summary>
    /// Represents a rectangle shape for this <see cref="Galrinor.BoreAssist.Models"/>.
    /// </summary>
    public class RectangleObstacle : AbstractObstacle
    {
        /// <summary>
        /// Gets that the enum type for this <see cref="Galrinor.BoreAssist.Models"/>.
        /// </summary>
        public override ObstacleType Type => ObstacleType.Rectangle;

        /// <summary>
        /// Initializes a new instance of the <see cref="RectangleObstacle"/>.
        /// </summary>
        /// <param name="location">the <see cref="Location"/> to create a rectangle at.</param>
        public RectangleObstacle(Location location)
        {
            Location = location;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RectangleObstacle"/>.
        /// </summary>
        /// <param name="referenceBore">the <see cref="BorePath"/>.</param>
        /// <param name="centerPoint">the <see cref="Point3D"/> to create a rectangle at.</param>
        public RectangleObstacle(BorePath referenceBore, Point3D centerPoint)
        {
            UpdateCenterPoint(referenceBore, centerPoint);
        }

        /// <summary>
        /// Gets or sets the length of this <see cref="RectangleObstacle"/> preserving the center point.
        /// </summary>
        public override double Length
        {
            //NOTE: There might be an issue with rotating if the rectangle is non-Cartesian
            //NOTE: The issue is the accuracy of GetDistanceBetweenPoints

            get
            {
                // With no corners there is no size, so 0 is returned instead of indexing an empty
                // list.
                if (!Vertices.Any())
                {
                    return 0;
                }

                var coordinateSvc = new CoordinateService();

                // The result is rounded to 7 decimal places, so two sizes that differ only beyond
                // that compare equal.
                return Math.Round(
                    coordinateSvc.GetDistanceBetweenPoints(
                        Vertices[1], // bottom left
                        Vertices[2]), // bottom right
                    7);
            }
            set
            {
                var coordinateService = new CoordinateService();

                // For an empty shape, corners 0 and 1 both sit value/2 north of the center and
                // corners 2 and 3 sit value/2 south: a zero-width line whose 1–2 edge measures
                // value. For example, value 10 puts each pair 5 from the center.
                if (Vertices.Count == 0)
                {
                    Vertices = new List<Location>
                    {
                        coordinateService.GetLocationStraightNorthFromLocation(Location, value / 2),
                        coordinateService.GetLocationStraightNorthFromLocation(Location, value / 2),
                        coordinateService.GetLocationStraightSouthFromLocation(Location, value / 2),
                        coordinateService.GetLocationStraightSouthFromLocation(Location, value / 2),
                    };
                }
                else
                {
                    // Corners 0 and 3 coincide when the shape was started by the Width setter
                    // (both are value/2 west of the center), so the rectangle has no length yet.
                    if (coordinateService.GetDistanceBetweenPoints(Vertices[0], Vertices[3]) == 0)
                    {
                        // This is the bearing along the top edge from 0 to 1; turning it by -90
                        // and +90 gives the two directions across that edge.
                        double currentBearing = coordinateService.GetBearingBetweenPoints(Vertices[0], Vertices[1]);

                        // For example, a west-to-east top edge has bearing 90, so corners 0 and 1
                        // move value/2 at bearing 0 (north) and corners 2 and 3 move at 180
                        // (south).
                        Vertices = new List<Location>
                        {
                            coordinateService.GetLocationAlongBearing(Vertices[0], value / 2, currentBearing - 90),
                            coordinateService.GetLocationAlongBearing(Vertices[1], value / 2, currentBearing - 90),
                            coordinateService.GetLocationAlongBearing(Vertices[2], value / 2, currentBearing + 90),
                            coordinateService.GetLocationAlongBearing(Vertices[3], value / 2, currentBearing + 90),
                        };
                    }
                    else
                    {
                        // rotating resizing conserves original angle
                        List<Location> points = new List<Location>
                        {
                            Vertices[1],
                            Vertices[2],
                            Vertices[3],
                            Vertices[0],
                        };

                        // The list is rotated so that StretchPoints, which resizes edges 0–1 and
                        // 2–3 of what it is given, works on the rectangle's 1–2 and 3–0 edges.
                        points = StretchPoints(points, value);

                        // This rotates back so each new corner returns to its original slot in the
                        // list.
                        Vertices = new List<Location>
                        {
                            points[3], points[0], points[1], points[2],
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the width of this <see cref="RectangleObstacle"/> preserving the center point.
        /// </summary>
        public override double Width
        {
            //NOTE: There might be an issue with rotating if the rectangle is non-Cartesian
            //NOTE: The issue is the accuracy of GetDistanceBetweenPoints
            get
            {
                // An empty shape reports 0, as in Length.
                if (!Vertices.Any())
                {
                    return 0;
                }

                var coordinateSvc = new CoordinateService();

                return Math.Round(
                    coordinateSvc.GetDistanceBetweenPoints(
                        Vertices[0], // top left
                        Vertices[1]), // top right
                    7);
            }
            set
            {
                var coordinateService = new CoordinateService();

                // For an empty shape, corners 0 and 3 go value/2 west and corners 1 and 2 go
                // value/2 east: a zero-height line whose 0–1 edge measures value.
                if (Vertices.Count == 0)
                {
                    Vertices = new List<Location>
                    {
                        coordinateService.GetLocationStraightWestFromLocation(Location, value / 2),
                        coordinateService.GetLocationStraightEastFromLocation(Location, value / 2),
                        coordinateService.GetLocationStraightEastFromLocation(Location, value / 2),
                        coordinateService.GetLocationStraightWestFromLocation(Location, value / 2),
                    };
                }
                else
                {
                    // Corners 0 and 1 coincide after a Length-first start, so the shape has no
                    // width yet.
                    if (coordinateService.GetDistanceBetweenPoints(Vertices[0], Vertices[1]) == 0)
                    {
                        // This is the bearing down the side from 0 to 3. For a north-to-south side
                        // it is 180, so corners 0 and 3 move to 270 (west) and corners 1 and 2
                        // move to 90 (east).
                        double currentBearing = coordinateService.GetBearingBetweenPoints(Vertices[0], Vertices[3]);

                        Vertices = new List<Location>
                        {
                            coordinateService.GetLocationAlongBearing(Vertices[0], value / 2, currentBearing + 90),
                            coordinateService.GetLocationAlongBearing(Vertices[1], value / 2, currentBearing - 90),
                            coordinateService.GetLocationAlongBearing(Vertices[2], value / 2, currentBearing - 90),
                            coordinateService.GetLocationAlongBearing(Vertices[3], value / 2, currentBearing + 90),
                        };
                    }
                    else
                    {
                        // In this ordering edges 0–1 and 2–3 are already the width edges, so no
                        // rotation is needed.
                        Vertices = StretchPoints(Vertices, value);
                    }
                }
            }
        }

        /// <summary>
        /// Resizes edge 0–1 and edge 2–3 of the given list to distance each, keeping each edge's
        /// midpoint and direction, and returns new Locations in the same slot order. The midpoints
        /// are plain averages of latitude and longitude.
        /// </summary>
        private List<Location> StretchPoints(List<Location> points, double distance)
        {
            var coordinateSvc = new CoordinateService();

            var bearing = coordinateSvc.GetBearingBetweenPoints(points[1], points[0]);

            var location = new Location
            {
                Latitude = (points[0].Latitude + points[1].Latitude) / 2d,
                Longitude = (points[0].Longitude + points[1].Longitude) / 2d,
            };

            // Corner 0 is placed distance/2 from the midpoint along the direction from 1 to 0, and
            // corner 1 the same along 0 to 1. For example, distance 8 puts each 4 from the
            // midpoint, so the edge measures 8 whatever its old length.
            var newLocation1 = coordinateSvc.GetLocationAlongBearing(location, distance / 2, bearing);

            bearing = coordinateSvc.GetBearingBetweenPoints(points[0], points[1]);

            var newLocation2 = coordinateSvc.GetLocationAlongBearing(location, distance / 2, bearing);

            bearing = coordinateSvc.GetBearingBetweenPoints(points[3], points[2]);

            location = new Location
            {
                Latitude = (points[2].Latitude + points[3].Latitude) / 2d,
                Longitude = (points[2].Longitude + points[3].Longitude) / 2d,
            };

            // The second edge is rebuilt the same way around its own midpoint.
            var newLocation3 = coordinateSvc.GetLocationAlongBearing(location, distance / 2, bearing);

            bearing = coordinateSvc.GetBearingBetweenPoints(points[2], points[3]);

            var newLocation4 = coordinateSvc.GetLocationAlongBearing(location, distance / 2, bearing);

            return new List<Location> { newLocation1, newLocation2, newLocation3, newLocation4 };
        }

        /// <summary>
        /// Compares each edge's midpoint bearing, seen from the center Location, with the requested
        /// bearing, moves the first edge within 1 degree by distance along that bearing, and then
        /// calls the base Scale with half the distance.
        /// </summary>
        public override void Scale(double distance, double bearing)
        {
            CoordinateService coordinateSvc = new CoordinateService();

            // The loop walks edges 0–1, 1–2, 2–3 and 3–0, with the last corner wrapping back to
            // the first.
            for (int i = 0; i < Vertices.Count; i++)
            {
                var p1 = Vertices[i];
                var p2 = i == Vertices.Count - 1 ? Vertices[0] : Vertices[i + 1];

                var midpoint = new Location
                {
                    Latitude = (p1.Latitude + p2.Latitude) / 2d,
                    Longitude = (p1.Longitude + p2.Longitude) / 2d,
                };

                // Bearings are rounded to 2 places and 360 folds to 0, so a bearing of 359.999
                // still matches 0; within 1 degree across 0 (359.5 and 0.2) also matches.
                var currentBearing = Math.Round(coordinateSvc.GetBearingBetweenPoints(Location, midpoint), 2);
                if (currentBearing >= 360) currentBearing -= 360;

                bearing = Math.Round(bearing, 2);
                if (bearing >= 360) bearing -= 360;

                if (Math.Abs(currentBearing - bearing) < 1 || Math.Abs(currentBearing - bearing) > 359)
                {
                    var p1Dest = coordinateSvc.GetLocationAlongBearing(p1, distance, bearing);
                    var p2Dest = coordinateSvc.GetLocationAlongBearing(p2, distance, bearing);

                    // MoveTo changes the Location objects already held in Vertices; the list
                    // itself is not replaced.
                    p1.MoveTo(p1Dest);
                    p2.MoveTo(p2Dest);

                    // Only the first matching edge moves, even if another edge also lies within 1
                    // degree.
                    break;
                }
            }

            // If any edge was checked, bearing is by now the rounded value with 360 folded to 0.
            base.Scale(distance / 2, bearing);
        }
    }
}
