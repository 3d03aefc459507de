/*
 * Moves the selected bore's start or end to a new GPS location and rejects moves that would put
 * the two ends further apart than ValidBoreConstants.MaxCenterLineDistance. Target points, and for
 * a start move the topography points, are captured as GPS locations against the old geometry. The
 * move then changes the bore's location and End.X, and the captured locations are projected back
 * into the new bore frame, so capture must come before the move. Moving the start shifts all
 * heights by the ground height at X = 0, while moving the end keeps the end's depth below ground.
 * Targets are repositioned only when the 3D-bores feature flag is on.
 */
using System.Collections.Generic;
using System.Linq;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.Services
{
    public class UpdateBoreEndPointsManager : IUpdateBoreEndPointsManager
    {
        private readonly ICoordinateService _coordinateService;

        public UpdateBoreEndPointsManager(ICoordinateService coordinateService)
        {
            _coordinateService = coordinateService;
        }

        public void UpdateStartPoint(Worksite worksite, Location newStartLocation)
        {
            var currentBore = worksite.SelectedBore;

            // The check uses the unchanged opposite end; on rejection nothing is modified and the
            // caller gets no indication.
            if (_coordinateService.GetDistanceBetweenPoints(newStartLocation, currentBore.EndLocation) > ValidBoreConstants.MaxCenterLineDistance)
            {
                return;
            }

            var targetLocations = TranslateTargetsFromPoint3DToLocations(currentBore);
            var topographyLocations = currentBore.TopographyPoints.Select(topography => topography.GpsLocation).ToList();

            // Only StartLocation is set here; UpdateBoreEnd then recomputes End.X as the distance
            // from the new start to the unchanged end location.
            currentBore.StartLocation = newStartLocation;
            UpdateBoreEnd(currentBore.EndLocation, currentBore);

            if (FeatureFlagService.Instance.CanI(FeatureFlag.Have3DBores))
                UpdateTargetPoints(currentBore, targetLocations);

            UpdateTopographyPoints(currentBore, topographyLocations);
            AdjustTopographyTargetsAndEndYs(currentBore);
        }

        public void UpdateEndPoint(Worksite worksite, Location newEndPointLocation)
        {
            var currentBore = worksite.SelectedBore;

            if (_coordinateService.GetDistanceBetweenPoints(currentBore.StartLocation, newEndPointLocation) > ValidBoreConstants.MaxCenterLineDistance)
            {
                return;
            }            

            var targetLocations = TranslateTargetsFromPoint3DToLocations(currentBore);
            // Copy of the end's old X and Y, taken before UpdateBoreEnd overwrites End.X, so the
            // old depth below ground can still be measured.
            var originalEnd = new TargetPoint
            {
                X = currentBore.End.X,
                Y = currentBore.End.Y,
            };

            UpdateBoreEnd(newEndPointLocation, currentBore);

            currentBore.End.Y = GetNewYMaintainDepth(currentBore, originalEnd, currentBore.End);

            if (FeatureFlagService.Instance.CanI(FeatureFlag.Have3DBores))
                UpdateTargetPoints(currentBore, targetLocations);

            UpdateTopographyPointsLeftRight(currentBore);
        }

        /// <summary>
        /// Only Z is recomputed, from the rod plan at each point's unchanged X; X and Y are left as
        /// they were.
        /// </summary>
        private void UpdateTopographyPointsLeftRight(BorePath bore)
        {
            bore.TopographyPoints.ForEach(p => p.RelativeBorePoint.Z = bore.GetRodByRodZAtDistance(p.RelativeBorePoint.X));
        }

        private void UpdateBoreEnd(Location newEndPointLocation, BorePath bore)
        {
            bore.EndLocation = newEndPointLocation;
            bore.End.X = _coordinateService.GetDistanceBetweenPoints(bore.StartLocation, newEndPointLocation);
        }

        private List<Location> TranslateTargetsFromPoint3DToLocations(BorePath bore)
        {
            return bore.TargetPoints.Select(targetPoint => _coordinateService.GetLocationFromPoint3D(bore, targetPoint)).ToList();
        }

        /// <summary>
        /// Index i lines up because targetLocations was built from TargetPoints in the same order.
        /// Only X and Z change here, Y is kept, and the list is re-sorted afterwards because the
        /// new X values may be out of order.
        /// </summary>
        private void UpdateTargetPoints(BorePath bore, List<Location> targetLocations)
        {
            for (int i = 0; i < targetLocations.Count; i++)
            {
                var newTargetPoint = _coordinateService.GetPoint3DFromLocation(bore, targetLocations[i]);
                bore.TargetPoints[i].X = newTargetPoint.X;
                bore.TargetPoints[i].Z = newTargetPoint.Z;
            }

            bore.SortTargetPoints();
        }

        /// <summary>
        /// Z comes from the rod-by-rod plan at the new X rather than from the projected point.
        /// </summary>
        private void UpdateTopographyPoints(BorePath bore, List<Location> topographyLocations)
        {
            for (int i = 0; i < topographyLocations.Count; i++)
            {
                var newTopographyPoint = _coordinateService.GetPoint3DFromLocation(bore, topographyLocations[i]);
                bore.TopographyPoints[i].RelativeBorePoint.X = newTopographyPoint.X;
                bore.TopographyPoints[i].RelativeBorePoint.Z = bore.GetRodByRodZAtDistance(newTopographyPoint.X);
            }
        }

        /// <summary>
        /// Shifts every topography, target and end Y by minus GetTopographyHeight(0). For example,
        /// a height of 1.5 there lowers every Y by 1.5.
        /// </summary>
        private void AdjustTopographyTargetsAndEndYs(BorePath bore)
        {
            var startAdjust = 0 - bore.GetTopographyHeight(0);

            foreach (var topography in bore.TopographyPoints)
            {
                topography.RelativeBorePoint.Y += startAdjust;
            }

            foreach (var targetPoint in bore.TargetPoints)
            {
                targetPoint.Y += startAdjust;
            }

            bore.End.Y += startAdjust;
        }

        /// <summary>
        /// Keeps the depth relative to ground. The old depth is the old Y minus the ground height
        /// at the old X, and it is added to the ground height at the new X. For example, old Y -3
        /// with ground 1 at the old X and 2 at the new X gives -4 + 2 = -2.
        /// </summary>
        private double GetNewYMaintainDepth(BorePath bore, Point3D originalPoint, Point3D newPoint)
        {
            var originalYCordinateValueOfLevelProfile = originalPoint.Y;
            var originalGroundXCoordinateValueOfLevelProfile = bore.GetTopographyHeight(originalPoint.X);
            var belowGroundDepthDelta = originalYCordinateValueOfLevelProfile - originalGroundXCoordinateValueOfLevelProfile;

            var newGroundXCoordinateValueOfLevelProfile = bore.GetTopographyHeight(newPoint.X);
            var result = belowGroundDepthDelta + newGroundXCoordinateValueOfLevelProfile;
            return result;
        }
    }
}
