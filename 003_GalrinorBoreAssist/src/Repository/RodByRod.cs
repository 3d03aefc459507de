/*
 * Plans a bore rod by rod with the DORROVAN library. The start, target and end points are
 * converted by DORROVANHelper.ToDBTTargs into a DBTDesign with default options. The design's
 * geometry becomes a BorePlan, and PlanRod divides it into rods using the first rod length and the
 * regular rod length. RodPlan flattens the planned points into RodPoint values. TotalRodLength
 * works out the drilled length from the number of points. When a bore has no equipment, 2.1 and
 * 3.0 are used as the two lengths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DORROVAN;
using Galrinor.BoreAssist.dorrovan;
using Galrinor.BoreAssist.Calc;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.Repository
{
    public static class RodByRod
    {
        public static RodPlan Plan(TargetPoint start, List<TargetPoint> targetPoints, TargetPoint end,
            double firstRodLength, double rodLength)
        {
            var bore = BorePlan(start, targetPoints, end);
            // Only the regular rod length is rounded to three decimals, for example 3.04999
            // becomes 3.05. The first rod length is passed on as it is.
            return bore.PlanRod(firstRodLength, Math.Round(rodLength, 3));
        }

        public static BorePlan BorePlan(TargetPoint start, List<TargetPoint> targetPoints, TargetPoint end)
        {
            return new BorePlan(new DBTDesign(DORROVANHelper.ToDBTTargs(start, targetPoints, end), default(DBTOpts))
                .Geom());
        }

        public static IEnumerable<RodPoint> RodPlan(BorePath bore)
        {
            var firstRodLength = bore.Equipment?.FirstRodLength ?? 2.1;
            var rodLength = bore.Equipment?.RodLength ?? 3.0;
            return RodPlan(bore.Start, bore.TargetPoints, bore.End, firstRodLength, rodLength);
        }

        public static IEnumerable<RodPoint> RodPlan(TargetPoint start, List<TargetPoint> targetPoints, TargetPoint end,
            double firstRodLength, double rodLength)
        {
            // Select is lazy, so the whole plan is computed again each time the returned sequence
            // is enumerated.
            return Plan(start, targetPoints, end, firstRodLength, rodLength).Pts.Select(pt => new RodPoint
            {
                X = pt.PosTan.Pos.X,
                Y = pt.PosTan.Pos.Y,
                Z = pt.PosTan.Pos.Z,
                Azimuth = pt.PosTan.Tan.Azi,
                Pitch = pt.PosTan.Tan.Pitch,
                RadiusOver = pt.RadiusOver,
            });
        }

        public static double TotalRodLength(IEnumerable<RodPoint> rodPoints, BorePath bore)
        {
            // N points bound N-1 rods, and the first of those rods uses its own length. For
            // example, 5 points give 4 rods and a total of 2.1 + 3.0 × 3 = 11.1.
            var rodCount = rodPoints.Count() - 1;
            var firstRodLength = bore.Equipment?.FirstRodLength ?? 2.1;
            var rodLength = bore.Equipment?.RodLength ?? 3.0;
            return firstRodLength + rodLength * (rodCount - 1);
        }

        public static double TotalRodLength(TargetPoint start, List<TargetPoint> targetPoints, TargetPoint end,
            double firstRodLength, double rodLength)
        {
            var rodCount = RodPlan(start, targetPoints, end, firstRodLength, rodLength).Count() - 1;

            return firstRodLength + rodLength * (rodCount - 1);
        }
    }
}
