/*
 * Gathers every point where a utility's polyline crosses the rod path. Each utility point is first
 * mapped onto the bore, then each consecutive pair is tested against all rod points through one
 * shared LineMath instance.
 */
using System.Collections.Generic;
using System.Linq;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.Calc
{
    public class UtilityIntersections
    {
        readonly LineMath lineMath = new LineMath();

        public List<Point3D> Intersections(Utility utility, IEnumerable<Point3D> rodPoints, BorePath bore)
        {
            var intersections = new List<Point3D>();

            // A null utility, null or empty utility points, or no rod points all yield an empty
            // list instead of an exception. A single utility point forms no segment and also
            // yields an empty list.
            if (utility?.Points == null || !utility.Points.Any() || !rodPoints.Any())
            {
                return intersections;
            }

            var utilityPoints = utility.Points.Select(point => point.PointOn(bore)).ToList();
            var rods = rodPoints.ToList();

            for (var i = 0; i < utilityPoints.Count - 1; i++)
            {
                var utilityP1 = utilityPoints[i];
                var utilityP2 = utilityPoints[i + 1];

                intersections.AddRange(lineMath.IntersectionsForSegment(utilityP1, utilityP2, rods));
            }

            return intersections;
        }
    }
}
