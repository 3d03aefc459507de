/*
 * Geometry helpers for polylines of Point3D, where X and Z form the top-down plane and Y is
 * height. The instance methods find where a selected segment crosses the segments of a rod-point
 * list in plan view. LineIntersection supplies each crossing, and FindOnVectorSegment gives it the
 * selected segment's Y; the shared precision field lets the range check accept every point the
 * intersection test accepts. The static methods interpolate Y or Z along a polyline by X, find
 * closest points and aerial distances, filter rod points by 3D distance, and step a given distance
 * along a segment.
 */
using DORROVAN;
using Esri.ArcGISRuntime.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.Calc
{
    public class LineMath
    {
        /// <summary>
        /// Same 0.0001 tolerance as in LineIntersection; keeping the two equal stops
        /// FindOnVectorSegment from throwing on a crossing that the intersection test accepted at
        /// its widened bounds.
        /// </summary>
        private readonly Double precision = .0001;

        public Point3D TopViewIntersection(
            Point3D line1Point1,
            Point3D line1Point2,
            Point3D line2Point1,
            Point3D line2Point2)
        {
            // A new LineIntersection is built on each call; the result is null for parallel lines
            // or for a crossing outside either segment.
            var intersect = new LineIntersection(
                line1Point1,
                line1Point2,
                line2Point1,
                line2Point2);

            return intersect.GetIntersection();
        }

        public Point3D FindOnVectorSegment(
            Point3D vectorPoint1,
            Point3D vectorPoint2,
            Double x,
            Double z)
        {
            // Make sure inputs are valid
            if (!IsInRange(vectorPoint1.X, vectorPoint2.X, x))
            {
                // Throws rather than extrapolating, allowing the same 0.0001 slack as the segment
                // bounds.
                throw new ArgumentException("X value is not on specified vector segment");
            }

            if (!IsInRange(vectorPoint1.Z, vectorPoint2.Z, z))
            {
                throw new ArgumentException("Z value is not on specified vector segment");
            }
                

            // Y is linear along the segment; for example, from (0,10,0) to (4,2,0) at x = 1 it
            // gives y = (−8/4)·1 + 10 = 8.
            var deltaX = (vectorPoint2.X - vectorPoint1.X);

            Double y;
            if (deltaX == 0)
            {
                // If X does not change along the segment, interpolate along Z instead
                var deltaZ = (vectorPoint2.Z - vectorPoint1.Z);
                y = (((vectorPoint2.Y - vectorPoint1.Y) / deltaZ) * (z - vectorPoint1.Z)) + vectorPoint1.Y;
            }
            else
            {
                y = (((vectorPoint2.Y - vectorPoint1.Y) / deltaX) * (x - vectorPoint1.X)) + vectorPoint1.Y;
            }

            var point = new Point3D()
            {
                X = x,
                Y = y,
                Z = z
            };

            return point;
        }

        public static Double DistanceBetween(
            Point3D p1,
            Point3D p2)
        {
            // Full 3D Euclidean distance, unlike the aerial helpers below, which ignore Y.
            return Math.Sqrt(
                Math.Pow(p2.X - p1.X, 2) +
                Math.Pow(p2.Y - p1.Y, 2) +
                Math.Pow(p2.Z - p1.Z, 2));
        }

        /// <summary>
        /// https://stackoverflow.com/questions/3120357/get-closest-point-to-a-line
        /// </summary>
        public static LineMathCalc.ClosestPointOnLineSegmentResult FindClosestPointOnLineSegments(
            List<Point3D> pointList,
            Point3D searchPoint)
        {
            // At least one segment, and so two points, is needed.
            if (pointList == null) throw new ArgumentNullException(nameof(pointList));
            if (pointList.Count() < 2) throw new ArgumentException($"{nameof(pointList)} must have at least 2 points");
            if (searchPoint == null) throw new ArgumentNullException(nameof(searchPoint));

            Double minDistance = Double.MaxValue;
            LineMathCalc.ClosestPointOnLineSegmentResult minDistanceResult = null;

            // Each consecutive pair is one segment; LineSeg3.PosTanNear supplies the candidate
            // point, and its distance to searchPoint is then measured here.
            for (var i = 0; i < (pointList.Count - 1); i++)
            {
                var line = new LineSeg3(
                    0,
                    0,
                    new Vec3(pointList[i].X, pointList[i].Y, pointList[i].Z),
                    new Vec3(pointList[i + 1].X, pointList[i + 1].Y, pointList[i + 1].Z));

                var nearestPosTan = line.PosTanNear(new Vec3(searchPoint.X, searchPoint.Y, searchPoint.Z));

                var closestPoint = new Point3D
                {
                    X = nearestPosTan.Pos.X,
                    Y = nearestPosTan.Pos.Y,
                    Z = nearestPosTan.Pos.Z
                };

                var distance = DistanceBetween(closestPoint, searchPoint);

                // The comparison is strictly less, so on a tie the earliest segment in the list is
                // kept.
                if (distance < minDistance)
                {
                    minDistance = distance;
                    // The result carries the closest point together with the two endpoints of the
                    // winning segment.
                    minDistanceResult = new LineMathCalc.ClosestPointOnLineSegmentResult(
                        closestPoint, 
                        pointList[i], 
                        pointList[i + 1]);
                }
            }

            return minDistanceResult;

        }

        public List<Point3D> IntersectionsForSegment(
            Point3D segStart,
            Point3D segEnd,
            List<Point3D> rodPoints)
        {
            // Crossings appear in rodPoints order; fewer than two rod points give an empty list.
            var crossings = new List<Point3D>();

            // Go through all the rodPoints one at a time
            for (Int32 i = 0; i < rodPoints.Count - 1; ++i)
            {
                // Define starting and ending points for current segment in rod points
                var start1 = rodPoints[i];
                var end1 = rodPoints[i + 1];

                // Get the intersection of that segment and our actual selected segment
                var intersection = TopViewIntersection(segStart, segEnd, start1, end1);

                if (intersection != null)
                {
                    // X and Z come from the top-down crossing, but Y is interpolated on the
                    // selected segment, not on the rod segment.
                    crossings.Add(FindOnVectorSegment(segStart, segEnd, intersection.X, intersection.Z));
                }
            }

            return crossings;
        }

        public static Double GetHeightOfLineAtX(List<Point3D> line, Double targetX)
        {
            // An empty line gives 0.
            if (!line.Any())
                return 0;

            // Assumes the points are sorted by ascending X: leftPoint is the last at or before
            // targetX, and rightPoint is the first at or after it.
            var leftPoint = line.LastOrDefault(point => point.X <= targetX);
            var rightPoint = line.FirstOrDefault(point => point.X >= targetX);

            // If point is to right of line, use rightmost point
            if (rightPoint == null)
                return leftPoint.Y;

            // If point is to left of line, use leftmost point
            if (leftPoint == null)
                return rightPoint.Y;

            // An exact X match makes both the same point, which also avoids dividing by zero.
            if (rightPoint.X == leftPoint.X)
                return rightPoint.Y;

            var slope = (rightPoint.Y - leftPoint.Y) / (rightPoint.X - leftPoint.X);

            // For example, points at X 0 (Y 0) and X 10 (Y 5) with targetX 4 give a slope of 0.5
            // and a result of 2.
            return leftPoint.Y + slope * (targetX - leftPoint.X);
        }

        /// <summary>
        /// Same lookup as GetHeightOfLineAtX but returning Z; it clamps to the end Z outside the X
        /// range and returns 0 for an empty list.
        /// </summary>
        public static Double GetZofLineAtX(List<Point3D> linePoints, Double distance)
        {
            // Gets the Z of a vector that is most likely a bore at a specified distance (X coord)
            if (!linePoints.Any())
                return 0;

            var leftPoint = linePoints.LastOrDefault(point => point.X <= distance);
            var rightPoint = linePoints.FirstOrDefault(point => point.X >= distance);

            // If point is to right of line, use rightmost point
            if (rightPoint == null)
                return leftPoint.Z;

            // If point is to left of line, use leftmost point
            if (leftPoint == null)
                return rightPoint.Z;

            if (rightPoint.X == leftPoint.X)
                return rightPoint.Z;

            var slope = (rightPoint.Z - leftPoint.Z) / (rightPoint.X - leftPoint.X);

            return leftPoint.Z + slope * (distance - leftPoint.X);
        }

        /// <summary>
        /// Inclusive range test widened by precision on both sides, whichever of the two values is
        /// larger.
        /// </summary>
        private Boolean IsInRange(Double value1, Double value2, Double query)
        {
            var min = Math.Min(value1, value2) - precision;
            var max = Math.Max(value1, value2) + precision;

            var compMin = (min <= query);
            var compMax = (query <= max);

            return compMin && compMax;
        }

        public static Double GetShortestDistanceToLineAerial(List<Point3D> line, Point3D point)
        {
            // A single point is measured in X–Z only; an empty list skips the loop and returns
            // positive infinity.
            if(line.Count == 1)
            {
                return Math.Sqrt(Math.Pow(line[0].X - point.X,2) + Math.Pow(line[0].Z - point.Z, 2));
            }

            var result = Double.PositiveInfinity;

            // Takes the minimum over every consecutive segment.
            for(int i = 1; i < line.Count; i++)
            {
                result = Math.Min(result, GetDistanceBetweenPointAndLineSegmentAerial(point, line[i-1], line[i]));
            }

            return result;
        }

        /// <summary>
        /// Uses 3D distance, inclusive of maxDistanceFromPoint, and keeps the order of rodPoints.
        /// </summary>
        public static List<RodPoint> PointsWithinDistanceOfPoint(Point3D referencePoint, Double maxDistanceFromPoint, List<RodPoint> rodPoints) => 
            rodPoints.Where(r => DistanceBetween(referencePoint, r) <= maxDistanceFromPoint).ToList();

        private static Double GetDistanceBetweenPointAndLineSegmentAerial(Point3D point, Point3D lineSegmentStart, Point3D lineSegmentEnd)
        {
            var x_delta = lineSegmentEnd.X - lineSegmentStart.X;
            var z_delta = lineSegmentEnd.Z - lineSegmentStart.Z;
            var z_dist = lineSegmentStart.Z - point.Z;
            var x_dist = lineSegmentStart.X - point.X;
            // t is the projection of the point onto the segment, 0 at its start and 1 at its end;
            // for example, segment (0,0)–(4,0) in X–Z and point (2,3) give t = 0.5.
            var t = -((x_dist * x_delta) + (z_dist * z_delta)) / (Math.Pow(x_delta, 2) + Math.Pow(z_delta, 2));
            if (0 <= t && t <= 1.0)
            {
                // Inside the segment, the distance is the perpendicular one, |cross product| /
                // length; the example gives 12 / 4 = 3.
                var crossProduct = Math.Abs(x_delta * z_dist - z_delta * x_dist);
                var segmentLength = Math.Sqrt(Math.Pow(x_delta, 2) + Math.Pow(z_delta, 2));
                return crossProduct / segmentLength;
            }
            // Past either end, the nearer endpoint is the closest point.
            return Math.Min(
                Math.Sqrt(Math.Pow(lineSegmentStart.X - point.X, 2) + Math.Pow(lineSegmentStart.Z - point.Z, 2)), 
                Math.Sqrt(Math.Pow(lineSegmentEnd.X - point.X, 2) + Math.Pow(lineSegmentEnd.Z - point.Z, 2)));
        }

        /// <summary>
        /// Linear interpolation by distanceAlongSegment / lineSegmentLength, with the length
        /// supplied by the caller rather than measured. For example, length 10 and distance 2.5
        /// place the point 25% of the way along, and distances beyond the length extrapolate past
        /// the end.
        /// </summary>
        public static Point3D GetPointAtDistanceAlongLineSegment(
            Point3D lineSegmentStart,
            Point3D lineSegmentEnd,
            Double lineSegmentLength,
            Double distanceAlongSegment)
        {
            // Get percentage along segment the point is at
            var percentage = distanceAlongSegment / lineSegmentLength;

            // Get x, y, and z of point along segment
            var x = lineSegmentStart.X + (percentage * (lineSegmentEnd.X - lineSegmentStart.X));
            var y = lineSegmentStart.Y + (percentage * (lineSegmentEnd.Y - lineSegmentStart.Y));
            var z = lineSegmentStart.Z + (percentage * (lineSegmentEnd.Z - lineSegmentStart.Z));

            return new Point3D()
            {
                X = x,
                Y = y,
                Z = z
            };
        }
    }
}
