/*
 * Converts the app's bore models into DORROVAN inputs and maps DORROVAN results back. Target
 * points become DBTTarg values whose pitch and azimuth are each linked to a neighbour, set to a
 * value or left unspecified. Obstacles and utility segments become Hazard objects.
 * HazardCollisions builds a rod-by-rod bore plan, asks it for collisions against those hazards
 * using the equipment's maximum radius, and then ties each collision back to a rod index in the
 * bore's rod plan.
 */
using DORROVAN;
using System.Collections.Generic;
using Point3D = Galrinor.BoreAssist.Models.Point3D;
using TargetPoint = Galrinor.BoreAssist.Models.TargetPoint;
using System.Linq;
using MoreLinq;
using System;
using Galrinor.BoreAssist.Calc;

namespace Galrinor.BoreAssist.dorrovan
{
    public static class DORROVANHelper
    {
        /// <summary>
        /// The final false argument is passed unchanged to the DORROVAN target constructor.
        /// </summary>
        private static DORROVAN.DBTTarg ToDBTTarg(TargetPoint point)
        {
            var pitch = ConvertPitch(point);
            var azimuth = ConvertAzimuth(point);
            return new DORROVAN.DBTTarg(new DORROVAN.Vec3(point.X, point.Y, point.Z), pitch, azimuth, false);
        }

        /// <summary>
        /// The link types take precedence over the numeric value. For example, PitchType LinkNext
        /// with Pitch 5 yields LinkNext and ignores the 5; Unspec is kept only when there is no
        /// link and Pitch is null.
        /// </summary>
        private static DBTAng ConvertPitch(TargetPoint point)
        {
            // Relies on an implicit conversion from DBTAngType to DBTAng, which the later branches
            // also use.
            DBTAng pitch = DBTAngType.Unspec;

            if (point.PitchType == Models.PitchType.LinkNext)
			{
                pitch = DBTAngType.LinkNext;
            }
            else if (point.PitchType == Models.PitchType.LinkPrevious)
            {
                pitch = DBTAngType.LinkPrev;
            }
            else if (point.Pitch != null)
            {
                pitch = new DBTAng((double)point.Pitch);
            }
            return pitch;
        }

        /// <summary>
        /// Uses the same precedence as pitch: a link type first, then a non-null Azimuth, otherwise
        /// Unspec.
        /// </summary>
        private static DBTAng ConvertAzimuth(TargetPoint point)
        {
            DBTAng azimuth = DBTAngType.Unspec;

            if (point.AzimuthType == Models.AzimuthType.LinkNext)
            {
                azimuth = DBTAngType.LinkNext;
            }
            else if (point.AzimuthType == Models.AzimuthType.LinkPrevious)
            {
                azimuth = DBTAngType.LinkPrev;
            }
            else if (point.Azimuth != null)
            {
                azimuth = new DBTAng((double)point.Azimuth);
            }

            return azimuth;
        }

        /// <summary>
        /// Keeps the order start, targets, end, so the result has targetPoints.Count + 2 entries.
        /// </summary>
        public static IReadOnlyList<DBTTarg> ToDBTTargs(TargetPoint start, List<TargetPoint> targetPoints, TargetPoint end)
        {
            var result = new List<DBTTarg>();
            var points = new List<TargetPoint> { start };
            points.AddRange(targetPoints);
            points.Add(end);

            points.ForEach(point => result.Add(ToDBTTarg(point)));

            return result;
        }

        /// <summary>
        /// Each obstacle becomes a box centred on CenterPointOn(bore), with Width, Height and
        /// Length mapped to X, Y and Z. Every obstacle hazard gets ID 0.
        /// </summary>
        private static List<Hazard> ObstacleHazards(List<Models.IObstacle> obstacles, Models.BorePath bore) => 
            obstacles.ConvertAll(obstacle => {
                var center = obstacle.CenterPointOn(bore);
                var ctr = new DORROVAN.Vec3(center.X, center.Y, center.Z);
                var size = new DORROVAN.Vec3(obstacle.Width, obstacle.Height, obstacle.Length);
                var rect = DORROVAN.Rect3.FromCtrSize(ctr, size);

                const int obstacleID = 0;
                return (Hazard)new DORROVAN.Obst(obstacleID, 0, rect);
            });

        private static List<Hazard> UtilityHazards(Models.Worksite worksite)
        {
            var hazards = new List<Hazard>();

            worksite.Utilities.ForEach(utility =>
            {
                // Halves the diameter to get the radius; for example, a diameter of 0.3 gives
                // 0.15. A utility with fewer than two points adds no hazard.
                var radius = utility.Diameter / 2f;
                var clearance = utility.Clearance;

                // One DORROVAN utility hazard per polyline segment, each with the same clearance and
                // radius.
                for (var i = 0; i < utility.Points.Count - 1; i++)
                {
                    // Utility points are mapped through the worksite's SelectedBore, the same bore
                    // that HazardCollisions plans.
                    var startPoint = utility.Points[i].PointOn(worksite.SelectedBore);
                    var start = new DORROVAN.Vec3(startPoint.X, startPoint.Y, startPoint.Z);
                    var endPoint = utility.Points[i + 1].PointOn(worksite.SelectedBore);


                    const int utilityId = 0;
                    var end = new DORROVAN.Vec3(endPoint.X, endPoint.Y, endPoint.Z);
                    var utilityLine = new DORROVAN.Util(utilityId, clearance, radius, start, end);

                    hazards.Add(utilityLine);
                }
            });

            return hazards;
        }

        public static List<Models.HazardCollision> HazardCollisions(Models.Worksite worksite)
        {
            var bore = worksite.SelectedBore;
            // The plan is built from the selected bore's start, target points and end, in that
            // order.
            var borePlan = Repository.RodByRod.BorePlan(bore.Start, bore.TargetPoints, bore.End);
            var hazards = new List<Hazard>();
            // Obstacle hazards are added before utility hazards.
            hazards.AddRange(ObstacleHazards(worksite.Obstacles, bore));
            hazards.AddRange(UtilityHazards(worksite));

            // When no equipment is set, a radius of 0.001 is used.
            var radii = new BoreRadii(bore.Equipment?.MaxRadius() ?? 0.001);

            var avoid = new AvoidReqs(hazards, radii);
            var colls = borePlan.Collisions(avoid);

            return DORROVANCollisionsToHazardCollisions(colls, bore);
        }

        /// <summary>
        /// Produces one HazardCollision per DORROVAN collision, in the same order.
        /// </summary>
        private static List<Models.HazardCollision> DORROVANCollisionsToHazardCollisions(IReadOnlyList<DORROVAN.Collision> colls, Models.BorePath bore)
        {
            var result = new List<Models.HazardCollision>();
            var rods = bore.GetRodByRodPlan().ToList();

            colls.ForEach(
                collision =>
                {
                    // Chooses the last rod at or before the collision start along X. If none
                    // exists, it falls back to the first rod within one rod length (the rod plan's
                    // 3 m without equipment) of that point, which assumes at least one such rod exists.
                    var rodStart = rods.LastOrDefault(rod => rod.X <= collision.DataClear.PosStart.X) ??
                                    LineMath.PointsWithinDistanceOfPoint(new Point3D
                                    {
                                        X = collision.DataClear.PosStart.X,
                                        Y = collision.DataClear.PosStart.Y,
                                        Z = collision.DataClear.PosStart.Z
                                    }, bore.Equipment?.RodLength ?? 3.0, rods)[0];

                    int index = rods.IndexOf(rodStart);
                    // The final rod has no successor, so it serves as its own end. For example,
                    // with 10 rods, index 9 gives rods[9] for both start and end.
                    var rodEnd = (index < rods.Count - 1) ? rods[index + 1] : rods[index];

                    result.Add(new Models.HazardCollision
                    {
                        RodPointStart = rodStart,
                        RodPointEnd = rodEnd,
                        RodIndex = index
                    });
                }
            );

            return result;
        }
    }
}
