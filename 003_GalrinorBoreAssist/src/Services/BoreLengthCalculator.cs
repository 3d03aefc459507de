/*
 * Works out the length of a bore, measured rod by rod, if its start and end targets were replaced.
 * All the work is done on copies from BoreCopyService, so the passed path and targets stay
 * unchanged. Targets at or beyond the new end are dropped and handed to
 * TargetPointLinkingService.Unlink, and pitch links between each end and its neighbouring target
 * are reconciled. The result comes from RodByRod.TotalRodLength on the adjusted start, the
 * remaining targets and the adjusted end.
 */
using System.Collections.Generic;
using System.Linq;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.Repository;

namespace Galrinor.BoreAssist.Services
{
    public class BoreLengthCalculator
    {
        /// <summary>
        /// newEnd must be non-null, since its X is read to trim the targets. The previous start and
        /// end are read from the original path, while any unlinking acts on the copy.
        /// </summary>
        public static double CalculateNewBoreLength(TargetPoint newStart, TargetPoint newEnd, BorePath path, double firstRodLength, double rodLength)
        {
            var modifiedStart = BoreCopyService.CopyTarget(newStart);
            var modifiedEnd = BoreCopyService.CopyTarget(newEnd);
            var pathCopy = BoreCopyService.CopyBorePath(path);
            // Trimming runs before the link checks, so FirstIsLinkedToStart and LastIsLinkedToEnd
            // see only the targets that survive the new end.
            var modifiedTargets = NewTargetPoints(pathCopy, modifiedEnd.X);

            // An end can stay linked only if the neighbouring target still links back to it.
            // Otherwise its pitch and azimuth links are cleared so that RodByRod does not follow a
            // dangling link.
            if (StillLinked(path.Start, modifiedStart) && !FirstIsLinkedToStart(modifiedTargets))
            {
                modifiedStart.PitchType = PitchType.Unspecified;
                modifiedStart.AzimuthType = AzimuthType.Unspecified;
            }
            else if (NoLongerLinked(pathCopy.Start, modifiedStart) && FirstIsLinkedToStart(modifiedTargets))
            {
                TargetPointLinkingService.Unlink(modifiedTargets.First(), pathCopy);
            }

            // The end follows the same two cases as the start, using the last surviving target and
            // LinkNext in place of the first target and LinkPrevious.
            if (StillLinked(path.End, modifiedEnd) && !LastIsLinkedToEnd(modifiedTargets))
            {
                modifiedEnd.PitchType = PitchType.Unspecified;
                modifiedEnd.AzimuthType = AzimuthType.Unspecified;
            }
            else if (NoLongerLinked(pathCopy.End, modifiedEnd) && LastIsLinkedToEnd(modifiedTargets))
            {
                TargetPointLinkingService.Unlink(modifiedTargets.Last(), pathCopy);
            }

            return RodByRod.TotalRodLength(modifiedStart, modifiedTargets, modifiedEnd, firstRodLength, rodLength);
        }

        private static bool StillLinked(TargetPoint previousPoint, TargetPoint newPoint)
        {
            return IsLinked(previousPoint) && IsLinked(newPoint);
        }

        private static bool NoLongerLinked(TargetPoint previousPoint, TargetPoint newPoint)
        {
            return IsLinked(previousPoint) && !IsLinked(newPoint);
        }

        /// <summary>
        /// Only the pitch type decides whether a point counts as linked; the azimuth type is not
        /// examined.
        /// </summary>
        private static bool IsLinked(TargetPoint point)
        {
            return Is(point, PitchType.LinkNext) || Is(point, PitchType.LinkPrevious);
        }

        private static bool Is(TargetPoint point, PitchType pitchType)
        {
            return pitchType == point.PitchType;
        }

        /// <summary>
        /// An empty list never counts as linked. Otherwise the first target is linked to the start
        /// when its pitch type is LinkPrevious.
        /// </summary>
        private static bool FirstIsLinkedToStart(List<TargetPoint> targetPoints)
        {
            return targetPoints.Count > 0 && PitchType.LinkPrevious == targetPoints.First().PitchType;
        }

        private static bool LastIsLinkedToEnd(List<TargetPoint> targetPoints)
        {
            return targetPoints.Count > 0 && PitchType.LinkNext == targetPoints.Last().PitchType;
        }

        /// <summary>
        /// Both values are scaled to centimetres and truncated by the int cast before they are
        /// compared, so differences under a centimetre are ignored. For example, X 10.004 and an
        /// end of 10.009 both become 1000, so the target is not less than the end and is dropped.
        /// </summary>
        private static bool TargetLessThanEndWithCMPrecision(TargetPoint target, double boreLength)
        {
            return (int)(target.X * 100) < (int)(boreLength * 100);
        }

        /// <summary>
        /// Returns the targets that lie strictly before the new centre-line distance, in their
        /// existing order.
        /// </summary>
        private static List<TargetPoint> NewTargetPoints(BorePath borePath, double newCenterLineDistance)
        {
            // Targets at or past the end go to Unlink first, so any change it makes to the path's
            // other targets is already in place when the kept list is taken.
            borePath.TargetPoints.FindAll(target => !TargetLessThanEndWithCMPrecision(target, newCenterLineDistance))
                .ForEach(t => TargetPointLinkingService.Unlink(t, borePath));

            return borePath.TargetPoints.FindAll(target => TargetLessThanEndWithCMPrecision(target, newCenterLineDistance));
        }
    }
}
