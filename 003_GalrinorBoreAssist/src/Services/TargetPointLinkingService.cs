/*
 * Manages links between neighbouring points of a bore path, taken in the order start, intermediate
 * targets, end, where a link means a point's pitch and azimuth come from its neighbour instead of
 * being stored on it. LinkNext and LinkPrevious first run Unlink on the neighbour. They then null
 * the stored values on both points and give the two points a matching pair of
 * LinkNext/LinkPrevious types. PitchAtTarget and AzimuthAtTarget resolve a linked point's value
 * from the rod-by-rod plan by X position. Neighbours are found by reference in a list rebuilt on
 * each call, with the path's start and end used at the edges.
 */
using System.Collections.Generic;
using System.Linq;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.Services
{
    public class TargetPointLinkingService
    {
        /// <summary>
        /// Unlinking the next point first sets its types to Unspecified and drops reciprocal links
        /// on its own neighbours. Then the target becomes LinkNext and the neighbour LinkPrevious,
        /// with stored pitch and azimuth nulled on both. The target itself is not passed through
        /// Unlink.
        /// </summary>
        public static void LinkNext(TargetPoint target, BorePath borePath)
        {
            var nextTarget = NextTarget(target, borePath);

            Unlink(nextTarget, borePath);

            nextTarget.Pitch = null;
            nextTarget.PitchType = PitchType.LinkPrevious;

            target.Pitch = null;
            target.PitchType = PitchType.LinkNext;

            nextTarget.Azimuth = null;
            nextTarget.AzimuthType = AzimuthType.LinkPrevious;

            target.Azimuth = null;
            target.AzimuthType = AzimuthType.LinkNext;
        }

        /// <summary>
        /// Mirror of LinkNext: the previous point is unlinked from its neighbours, then set to
        /// LinkNext while the target becomes LinkPrevious, and all four stored values are nulled.
        /// </summary>
        public static void LinkPrevious(TargetPoint target, BorePath borePath)
        {
            var previousTarget = PreviousTarget(target, borePath);

            Unlink(previousTarget, borePath);

            previousTarget.PitchType = PitchType.LinkNext;
            previousTarget.Pitch = null;
            previousTarget.Azimuth = null;
            previousTarget.AzimuthType = AzimuthType.LinkNext;

            target.PitchType = PitchType.LinkPrevious;
            target.Pitch = null;

            target.AzimuthType = AzimuthType.LinkPrevious;
            target.Azimuth = null;
        }

        /// <summary>
        /// Sets both of the target's types to Unspecified, and on each neighbour clears only the
        /// reciprocal half: the next point loses LinkPrevious and the previous point loses
        /// LinkNext. Any other types the neighbours hold are kept. Stored pitch and azimuth are not
        /// restored, so they stay null if a link had cleared them.
        /// </summary>
        public static void Unlink(TargetPoint target, BorePath borePath)
        {
            target.PitchType = PitchType.Unspecified;
            target.AzimuthType = AzimuthType.Unspecified;

            var nextTarget = NextTarget(target, borePath);

            if (nextTarget.PitchType == PitchType.LinkPrevious)
                nextTarget.PitchType = PitchType.Unspecified;

            if (nextTarget.AzimuthType == AzimuthType.LinkPrevious)
                nextTarget.AzimuthType = AzimuthType.Unspecified;

            var previousTarget = PreviousTarget(target, borePath);

            if (previousTarget.PitchType == PitchType.LinkNext)
                previousTarget.PitchType = PitchType.Unspecified;

            if (previousTarget.AzimuthType == AzimuthType.LinkNext)
                previousTarget.AzimuthType = AzimuthType.Unspecified;
        }

        /// <summary>
        /// Only acts when the end's pitch is linked back; an end linked only by azimuth is left as
        /// is.
        /// </summary>
        public static void UnlinkEnd(BorePath borePath)
        {
            if (PitchType.LinkPrevious == borePath.End.PitchType)
                Unlink(borePath.End, borePath);
        }

        public static void UnlinkStart(BorePath borePath)
        {
            if (PitchType.LinkNext == borePath.Start.PitchType)
                Unlink(borePath.Start, borePath);
        }

        /// <summary>
        /// Returns the stored pitch unless the point is linked. A LinkNext point takes the pitch of
        /// the first plan point, in list order, with X at or past the target. A LinkPrevious point
        /// takes the last one with X at or before it.
        /// </summary>
        public static double? PitchAtTarget(TargetPoint target, BorePath borePath)
        {
            var pitch = target.Pitch;
            var rodPlan = borePath.GetRodByRodPlan().ToList();

            var last = rodPlan.LastOrDefault(point => point.X <= target.X);
            var next = rodPlan.FirstOrDefault(point => point.X >= target.X);

            if (PitchType.LinkNext == target.PitchType)
            {
                // When no plan point lies at or past the target, take the two largest-X points and
                // use whichever comes later in list order. For example, plan X values [0,5,10,8]
                // sort to 8 and 10 at the top; 8 sits later in the list, so it is chosen.
                if (next == null)
                {
                    var orderedRodPlan = rodPlan.OrderBy(point => point.X).ToList();
                    var pointCount = orderedRodPlan.Count();
                    var possibleLast = orderedRodPlan[pointCount - 1];
                    var possibleSecondLast = orderedRodPlan[pointCount - 2];

                    if (rodPlan.IndexOf(possibleLast) > rodPlan.IndexOf(possibleSecondLast))
                        next = possibleLast;
                    else
                        next = possibleSecondLast;
                }

                pitch = next.Pitch;

                return pitch;
            }

            if (PitchType.LinkPrevious == target.PitchType)
            {
                // Mirror of the fallback above: of the two smallest-X points, the one earlier in
                // list order is used when none lies at or before the target.
                if (last == null)
                {
                    var orderedRodPlan = rodPlan.OrderBy(point => point.X).ToList();
                    var possibleFirst = orderedRodPlan[0];
                    var possibleSecond = orderedRodPlan[1];

                    if (rodPlan.IndexOf(possibleFirst) < rodPlan.IndexOf(possibleSecond))
                        last = possibleFirst;
                    else
                        last = possibleSecond;
                }

                pitch = last.Pitch;

                return pitch;
            }

            return pitch;
        }

        /// <summary>
        /// Same resolution as PitchAtTarget, but First and Last are used directly, so they throw
        /// InvalidOperationException when no plan point lies on the needed side.
        /// </summary>
        public static double? AzimuthAtTarget(TargetPoint targetPoint, BorePath borePath)
        {
            var azimuth = targetPoint.Azimuth;
            var rodPlan = borePath.GetRodByRodPlan().ToList();

            if (AzimuthType.LinkNext == targetPoint.AzimuthType)
            {
                azimuth = rodPlan.First(point => point.X >= targetPoint.X).Azimuth;
            }
            else if (AzimuthType.LinkPrevious == targetPoint.AzimuthType)
            {
                azimuth = rodPlan.Last(point => point.X <= targetPoint.X).Azimuth;
            }

            return azimuth;
        }

        /// <summary>
        /// The last entry returns the end itself, and a target not in the list (index -1) yields
        /// the start.
        /// </summary>
        private static TargetPoint NextTarget(TargetPoint target, BorePath borePath)
        {
            var targets = AllTargets(borePath);
            var targetIndex = targets.IndexOf(target);

            if (targetIndex < (targets.Count - 1))
                return targets[targetIndex + 1];
            else
                return borePath.End;
        }

        /// <summary>
        /// At index 0, or when the target is absent, the start is returned, so the start counts as
        /// its own previous point.
        /// </summary>
        private static TargetPoint PreviousTarget(TargetPoint target, BorePath borePath)
        {
            var targets = AllTargets(borePath);
            var targetIndex = targets.IndexOf(target);

            if (targetIndex > 0)
                return targets[targetIndex - 1];
            else
                return borePath.Start;
        }

        /// <summary>
        /// Rebuilt on each call, so lookups follow the current TargetPoints order, which is not
        /// sorted here.
        /// </summary>
        private static List<TargetPoint> AllTargets(BorePath borePath)
        {
            var targets = new List<TargetPoint> { borePath.Start };
            targets.AddRange(borePath.TargetPoints);
            targets.Add(borePath.End);
            return targets;
        }
    }
}
