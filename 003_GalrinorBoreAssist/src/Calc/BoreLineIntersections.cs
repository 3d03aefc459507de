/*
 * Interpolates a bore depth (Z) at a given X from rod points ordered by X, treating the rod plan
 * as straight segments between points.
 */
using Galrinor.BoreAssist.Models;
using System.Collections.Generic;
using System.Linq;

namespace Galrinor.BoreAssist.Calc
{
    public class BoreLineIntersections
    {
        public static double BoreZAtBoreXAlongRodPlan(double x, IEnumerable<Point3D> rodPoints)
        {
            var rodPointBefore = rodPoints.LastOrDefault(point => point.X <= x) ?? new Point3D();
            var rodPointAfter = rodPoints.FirstOrDefault(point => point.X >= x);

            if (rodPointAfter == null)
            {
                rodPointAfter = new Point3D(); //  Create zero point when null
                rodPointAfter.X = x + (x - rodPointBefore.X); // Create path away from nothing
            }

            // Example: the point before is X 10, Z -2 and the point after is X 20, Z -4, so x 15
            // gives a fraction of 0.5 and a Z of -3. When both points share an X, the fraction is
            // 0 and the before point's Z is returned.
            var spaceBetweenPoints = rodPointBefore.X == rodPointAfter.X ? 0 : (x - rodPointBefore.X) / (rodPointAfter.X - rodPointBefore.X);
            return rodPointBefore.Z + (rodPointAfter.Z - rodPointBefore.Z) * spaceBetweenPoints;
        }
    }
}
