/*
 * Decides whether a rod path meets an obstacle in the X–Z plane by reducing the obstacle to a
 * closed axis-aligned box of five points, the first repeated at the end; circles become their
 * bounding square. IsIntersecting first checks whether the box strictly encloses the rod path. It
 * then tests each box edge against the rod segments, both for crossings through LineMath and for
 * shared segments through LineIntersection. GetObstacleIntersections reuses the same five-point
 * box to gather crossing points edge by edge against the bore's own rod plan. Only X and Z are set
 * on box points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.Calc
{
    public class ObstacleIntersection
    {
        /// <summary>
        /// Returns true at the first hit found. rodPoints is enumerated once into a list and must
        /// hold at least one point, because the enclosure check calls Min on it.
        /// </summary>
        public bool IsIntersecting(IObstacle obstacle, IEnumerable<Point3D> rodPoints, BorePath borePath)
        {
            var obstacleSegments = GetObstacleSegments(obstacle, borePath);
            var rodSegments = rodPoints.ToList();

            // This runs before the edge tests because a rod path lying wholly inside the box
            // crosses no edge.
            if (IsEnclosing(obstacleSegments, obstacle.CenterPointOn(borePath), rodSegments))
            {
                return true;
            }

            // Stops at Count - 1 because the last point repeats the first, so five points give
            // exactly four edges, i = 0..3.
            for (var i = 0; i < obstacleSegments.Count - 1; i++)
            {
                var obstacleP1 = obstacleSegments[i];
                var obstacleP2 = obstacleSegments[i + 1];

                var lineMath = new LineMath();

                if (lineMath.IntersectionsForSegment(obstacleP1, obstacleP2, rodSegments).Any())
                {
                    return true;
                }

                // A rod segment running along the edge is tested separately through
                // LineIntersection.AreSharingASegment.
                if (RodPlanSharesSegmentWithObstacle(rodSegments, obstacleP1, obstacleP2))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The comparisons are strict, so the rod's X and Z ranges must sit fully inside the box.
        /// For example, with a box of X 0..10 and Z 0..4, a rod spanning X 2..8 and Z 1..3 is
        /// enclosed, but one starting at X 0 is not, because 0 &lt; 0 fails.
        /// </summary>
        private static bool IsEnclosing(List<Point3D> obstacleSegments, Point3D obstacleCenterPoint, List<Point3D> rodPoints)
        {
            var rodZ = rodPoints.Select(point => point.Z);
            var obstacleZ = obstacleSegments.Select(point => point.Z);
            var rodX = rodPoints.Select(point => point.X);
            var obstacleX = obstacleSegments.Select(point => point.X);
            
            return obstacleX.Min() < rodX.Min() &&
                   rodX.Max() < obstacleX.Max() &&
                   obstacleZ.Min() < rodZ.Min() &&
                   rodZ.Max() < obstacleZ.Max();
        }

        /// <summary>
        /// Walks each consecutive pair of rod points against one obstacle edge, so n rod points
        /// give n - 1 segments.
        /// </summary>
        private static bool RodPlanSharesSegmentWithObstacle(List<Point3D> rodSegments, Point3D firstObstaclePoint, Point3D secondObstaclePoint)
        {
            for (var i = 0; i < rodSegments.Count - 1; i++)
            {
                var firstRodPoint = rodSegments[i];
                var secondRodPoint = rodSegments[i + 1];

                var lineIntersection = new LineIntersection(firstObstaclePoint, secondObstaclePoint, firstRodPoint, secondRodPoint);
                if (lineIntersection.AreSharingASegment())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Every type other than Circle takes the rectangle path.
        /// </summary>
        public static List<Point3D> GetObstacleSegments(IObstacle obstacle, BorePath borePath)
        {
            return obstacle.Type != ObstacleType.Circle ?
                GetRectangleObstacleSegments(obstacle, borePath) :
                GetCircleObstacleSegments(obstacle, borePath);   
        }

        /// <summary>
        /// The circle is approximated by its bounding square of side Width. For example, a centre
        /// at X 5, Z 2 with Width 4 gives radius 2 and corners spanning X 3..7 and Z 0..4.
        /// </summary>
        private static List<Point3D> GetCircleObstacleSegments(IObstacle obstacle, BorePath borePath)
        {
            var centerPoint = obstacle.CenterPointOn(borePath);
            var radius = obstacle.Width / 2;
            var topLeft = new Point3D { X = centerPoint.X - radius, Z = centerPoint.Z - radius };
            var topRight = new Point3D { X = centerPoint.X + radius, Z = centerPoint.Z - radius };
            var bottomRight = new Point3D { X = centerPoint.X + radius, Z = centerPoint.Z + radius };
            var bottomLeft = new Point3D { X = centerPoint.X - radius, Z = centerPoint.Z + radius };

            return new List<Point3D> { topLeft, topRight, bottomRight, bottomLeft, topLeft }; // Looped to close the shape.
        }

        /// <summary>
        /// Vertices are first mapped into the bore's frame through CoordinateService. They are then
        /// reduced to their minimum and maximum X and Z, so any polygon becomes its axis-aligned
        /// bounding box; an empty vertex list makes Min throw.
        /// </summary>
        private static List<Point3D> GetRectangleObstacleSegments(IObstacle obstacle, BorePath borePath)
        {
            var coordinateService = new Services.CoordinateService();
            // Get the corner points of the obstacle to avoid in X and Z (i.e. Plan view)
            var obstacleVertices = obstacle.Vertices.Select(v => coordinateService.GetPoint3DFromLocation(borePath, v)).ToList();

            var minX = obstacleVertices.Min(v => v.X);
            var maxX = obstacleVertices.Max(v => v.X);
            var minZ = obstacleVertices.Min(v => v.Z);
            var maxZ = obstacleVertices.Max(v => v.Z);

            var topLeft = new Point3D { X = minX, Z = minZ };
            var topRight = new Point3D { X = maxX, Z = minZ };
            var bottomRight = new Point3D { X = maxX, Z = maxZ };
            var bottomLeft = new Point3D { X = minX, Z = maxZ };

            return new List<Point3D> { topLeft, topRight, bottomRight, bottomLeft, topLeft }; // Looped to close the shape.
        }

        /// <summary>
        /// Indexes 0 to 4 rely on the five-point loop returned by GetObstacleSegments. Crossings
        /// are returned in top, right, bottom, left edge order, and rod points come from the bore
        /// itself rather than from the caller.
        /// </summary>
        public static List<Point3D> GetObstacleIntersections(IObstacle obstacle, BorePath bore)
        {
            var rodPoints = bore.GetRodByRodPlan().ToList().ConvertAll(p => (Point3D)p);
            var lineMath = new LineMath();

            var obstacleSegements = GetObstacleSegments(obstacle, bore);

            var topIntersection = lineMath.IntersectionsForSegment(obstacleSegements[0], obstacleSegements[1], rodPoints);
            var rightIntersection = lineMath.IntersectionsForSegment(obstacleSegements[1], obstacleSegements[2], rodPoints);
            var bottomIntersection = lineMath.IntersectionsForSegment(obstacleSegements[2], obstacleSegements[3], rodPoints);
            var leftIntersection = lineMath.IntersectionsForSegment(obstacleSegements[3], obstacleSegements[4], rodPoints);

            return topIntersection.Concat(rightIntersection).Concat(bottomIntersection).Concat(leftIntersection).ToList();
        }
    }
}
