using Galrinor.BoreAssist.Models;
using System;
using System.Linq;
using Galrinor.BoreAssist.Calc.LineMathCalc;

namespace Galrinor.BoreAssist.Calc
{
    /// <summary>
    /// Converts between positions on the planned rod path and station length from the rod head.
    /// </summary>
    public class BoreLineDistance : IBoreLineDistance
    {
        private readonly BorePath _borePath;

        public BoreLineDistance(BorePath borePath)
        {
            // A null bore path fails here, at construction, instead of at first use.
            _borePath = borePath ?? throw new ArgumentNullException("borePath");
        }

        /// <summary>
        /// Finds the station length down the bore path for given point.
        /// </summary>
        /// <param name="searchPoint">The point to search for.</param>
        /// <returns>In Feet</returns>
        public double GetBoreLineDistanceAtPoint(Point3D searchPoint)
        {
            // The rod points are rebuilt on every call, so the result follows the current rod
            // plan.
            var boreLineRodPoints = _borePath.GetRodByRodPlan().ToList().ConvertAll(rodPoint => (Point3D)rodPoint);
            var closestPointResult = LineMath.FindClosestPointOnLineSegments(boreLineRodPoints, searchPoint);
            // IndexOf relies on equality with the returned segment start; if no point matches, -1
            // gives only the partial distance.
            var rodIndex = boreLineRodPoints.IndexOf(closestPointResult.StartOfLineSegementContainingClosestPoint);

            return GetDistanceBasedOnRodIndex(rodIndex, closestPointResult);

        }

        /// <summary>
        /// Finds the station length down the bore path for given topography point.
        /// The bore line rod points will be ajusted to align with the topography point X and Y.
        /// </summary>
        /// <param name="searchPoint">The point to search for.</param>
        /// <returns>In Feet</returns>
        public double GetBoreLineDistanceAtTopographyPoint(Point3D searchPoint)
        {
            // Every rod point takes the search point's Y, so only X and Z decide which point is
            // closest, as in a side profile.
            var boreLineRodPoints = _borePath.GetRodByRodPlan().ToList().ConvertAll(rodPoint => new Point3D
            {
                X = rodPoint.X,
                Y = searchPoint.Y,
                Z = rodPoint.Z
            });
            var closestPointResult = LineMath.FindClosestPointOnLineSegments(boreLineRodPoints, searchPoint);
            var rodIndex = boreLineRodPoints.IndexOf(closestPointResult.StartOfLineSegementContainingClosestPoint);

            return GetDistanceBasedOnRodIndex(rodIndex, closestPointResult);

        }
        /// <summary>
        /// Station length is the rods fully passed plus the part of the current segment, for
        /// example FirstRodLength 5, RodLength 10 and index 3 give 5 + 20 = 25 before the partial
        /// segment.
        /// </summary>
        private double GetDistanceBasedOnRodIndex(int pointBeforeIndex, ClosestPointOnLineSegmentResult closestPointResult)
        {
            double distanceToSearchPoint = 0.0d;
            // Index 0 means the point lies on the first segment, so only the partial distance
            // counts.
            if (pointBeforeIndex >= 1)
            {
                // the pointIndex is equal to the number of points before the closest point.
                // We must know how many rods are equal to this distance, so use the pointIndex minus one to find how many rods have passed.
                // Then multiply this against the length of each rod to find the total distance.
                // We multiply by the pointBeforeIndex minus one because the first rod is not always the same length.
                // This also assumes the length of the first rod (FirstRodLength) that represents the distance between the rod head and the end of the first rod.
                distanceToSearchPoint = _borePath.Equipment.FirstRodLength + (_borePath.Equipment.RodLength * (pointBeforeIndex - 1));
            }
            // The partial distance is measured along the segment from its start point.
            distanceToSearchPoint += LineMath.DistanceBetween(closestPointResult.ClosestPointOnLineSegment, closestPointResult.StartOfLineSegementContainingClosestPoint);

            return distanceToSearchPoint;

        }
        /// <summary>
        /// Retrieves a 3D point (X, Y AND Z) along the Z at a specified station length down the bore path.
        /// </summary>
        /// <param name="borelineDistance">The station length of the bore path to look for the point.</param>
        /// <returns>A 3D point.</returns>
        public Point3D GetPoint3DFromBoreLineDistance(double borelineDistance)
        {
            var boreLineRodPoints = _borePath.GetRodByRodPlan().ToList();
            var rodIndex = 0;
            var remainingDistance = 0.0d;
            var currentRodLength = _borePath.Equipment.FirstRodLength;

            // Walks rod by rod, the first of FirstRodLength and the rest of RodLength, until the
            // distance falls within one; with 5 and 10, a distance of 18 stops at index 2 with 15
            // passed.
            while ((borelineDistance - currentRodLength) > remainingDistance)
            {
                remainingDistance += currentRodLength;
                // After the first step every rod has RodLength, and this value is also the segment
                // length used below.
                currentRodLength = _borePath.Equipment.RodLength;
                rodIndex++;
            }

            // Distances at or past the last segment return the final rod point rather than
            // extrapolating.
            if (rodIndex >= boreLineRodPoints.Count - 1)
            {
                return boreLineRodPoints.Last();
            }
            // Interpolates inside the segment using the distance left over after whole rods.
            return LineMath.GetPointAtDistanceAlongLineSegment(boreLineRodPoints[rodIndex], boreLineRodPoints[rodIndex + 1], currentRodLength, borelineDistance - remainingDistance);
        }
    }
}
