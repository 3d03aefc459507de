using System;
using System.Drawing;
using System.Linq;
using Galrinor.BoreAssist.Calc;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.Services;
using Galrinor.BoreAssist.Validators;

namespace BorePlannerLite.ViewModels
{
    /// <summary>
    /// View model for adding a target point to the bore or editing one. Distance, depth below the
    /// ground and left (-) / right (+) are whole and part display strings; pitch and azimuth are
    /// in the rig's angle unit and left blank for the bore design to work out.
    /// </summary>
    public class TargetInputViewModel : BaseViewModel
    {
        // Two targets closer than a millimetre in distance and depth count as the same.
        private const double DuplicateTolerance = 0.001;

        private readonly BorePath _borePath;
        private readonly UnitsService _unitsService;
        private readonly TargetPoint _targetPoint;

        /// <summary>
        /// New target at the tapped distance; depth is the tap's height against the ground, so it
        /// is negative below ground. Left/right starts where the bore now runs at that distance.
        /// </summary>
        public TargetInputViewModel(BorePath borePath, UnitsService unitsService, double distance, double depth)
        {
            _borePath = borePath;
            _unitsService = unitsService;
            (DistanceWhole, DistancePart) = UtilityInputViewModel.ToDisplay(unitsService, distance);
            (DepthWhole, DepthPart) = UtilityInputViewModel.ToDisplay(unitsService, -depth);
            var leftRight = BoreLineIntersections.BoreZAtBoreXAlongRodPlan(distance, borePath.GetRodByRodPlan().ToList());
            (LeftRightWhole, LeftRightPart) = UtilityInputViewModel.ToDisplay(unitsService, leftRight);
        }

        /// <summary>
        /// Edit mode. A linked target shows the pitch and azimuth the bore design gives it.
        /// </summary>
        public TargetInputViewModel(BorePath borePath, UnitsService unitsService, TargetPoint targetPoint)
        {
            _borePath = borePath;
            _unitsService = unitsService;
            _targetPoint = targetPoint;
            (DistanceWhole, DistancePart) = UtilityInputViewModel.ToDisplay(unitsService, targetPoint.X);
            (DepthWhole, DepthPart) = UtilityInputViewModel.ToDisplay(unitsService, borePath.GetTopographyHeight(targetPoint.X) - targetPoint.Y);
            (LeftRightWhole, LeftRightPart) = UtilityInputViewModel.ToDisplay(unitsService, targetPoint.Z);
            var pitch = TargetPointLinkingService.PitchAtTarget(targetPoint, borePath);
            Pitch = pitch == null ? null : unitsService.ConvertToDisplayAngle(pitch.Value);
            var azimuth = TargetPointLinkingService.AzimuthAtTarget(targetPoint, borePath);
            Azimuth = azimuth == null ? null : unitsService.ConvertToDisplayAngle(azimuth.Value);
        }

        #region Target Properties
        private string distanceWhole;
        public string DistanceWhole { get => distanceWhole; set => SetProperty(ref distanceWhole, value); }
        private string distancePart;
        public string DistancePart { get => distancePart; set => SetProperty(ref distancePart, value); }
        private string depthWhole;
        public string DepthWhole { get => depthWhole; set => SetProperty(ref depthWhole, value); }
        private string depthPart;
        public string DepthPart { get => depthPart; set => SetProperty(ref depthPart, value); }
        private string pitch;
        public string Pitch { get => pitch; set => SetProperty(ref pitch, value); }
        private string azimuth;
        public string Azimuth { get => azimuth; set => SetProperty(ref azimuth, value); }
        private string leftRightWhole;
        public string LeftRightWhole { get => leftRightWhole; set => SetProperty(ref leftRightWhole, value); }
        private string leftRightPart;
        public string LeftRightPart { get => leftRightPart; set => SetProperty(ref leftRightPart, value); }

        /// <summary>
        /// Azimuth and left/right move the bore sideways, which only tiers with 3D bores may do.
        /// </summary>
        public bool CannotEditAzimuth { get => !FeatureFlagService.Instance.CanI(FeatureFlag.Have3DBores); }

        public string WholeUnitsLabel { get => _unitsService.GetWholeUnitsLabel(); }
        public string PartUnitsLabel { get => _unitsService.GetPartUnitsLabel(); }
        public string AngleUnitsLabel { get => _unitsService.GetAngleUnitsLabel(); }
        #endregion Target Properties

        #region Error Properties
        private bool missingDistance;
        private bool missingDepth;
        private bool invalidPitch;
        private bool invalidAzimuth;
        private bool invalidLeftRight;

        private bool missingInformation;
        /// <summary>
        /// Raising the colour properties here refreshes the labels, because the flags are plain
        /// fields.
        /// </summary>
        public bool MissingInformation
        {
            get => missingInformation;
            set
            {
                SetProperty(ref missingInformation, value);
                OnPropertyChanged(nameof(DistanceLabelColor));
                OnPropertyChanged(nameof(DepthLabelColor));
                OnPropertyChanged(nameof(PitchLabelColor));
                OnPropertyChanged(nameof(AzimuthLabelColor));
                OnPropertyChanged(nameof(LeftRightLabelColor));
            }
        }

        private bool duplicateTargetPoints;
        public bool DuplicateTargetPoints { get => duplicateTargetPoints; set => SetProperty(ref duplicateTargetPoints, value); }

        public Color DistanceLabelColor { get => missingDistance ? Color.Red : Color.Black; }
        public Color DepthLabelColor { get => missingDepth ? Color.Red : Color.Black; }
        public Color PitchLabelColor { get => invalidPitch ? Color.Red : Color.Black; }
        public Color AzimuthLabelColor { get => invalidAzimuth ? Color.Red : Color.Black; }
        public Color LeftRightLabelColor { get => invalidLeftRight ? Color.Red : Color.Black; }
        #endregion Error Properties

        /// <summary>
        /// Returns false and flags the fields when distance, depth or left/right is missing, or
        /// pitch, azimuth or left/right does not read as a number; returns false and shows the
        /// duplicate message when another target (or the start or end) has the same distance and
        /// depth. Otherwise adds the target to the bore, or moves the edited one and re-sorts.
        /// </summary>
        public bool Save()
        {
            var validator = new LeftRightStringValidator();
            missingDistance = !UtilityInputViewModel.TryParseWholePart(_unitsService, distanceWhole, distancePart, out var distance);
            missingDepth = !UtilityInputViewModel.TryParseWholePart(_unitsService, depthWhole, depthPart, out var depth);
            invalidLeftRight = !UtilityInputViewModel.TryParseWholePart(_unitsService, leftRightWhole, leftRightPart, out var leftRight)
                || new[] { leftRightWhole, leftRightPart }.Any(text => !string.IsNullOrEmpty(text) && !validator.IsValid(text));
            invalidPitch = !TryParseAngle(pitch, out var pitchRadians);
            invalidAzimuth = !TryParseAngle(azimuth, out var azimuthRadians);
            if (missingDistance || missingDepth || invalidLeftRight || invalidPitch || invalidAzimuth)
            {
                DuplicateTargetPoints = false;
                MissingInformation = true;
                return false;
            }
            MissingInformation = false;

            var y = _borePath.GetTopographyHeight(distance) - depth;
            var others = _borePath.TargetPoints.Append(_borePath.Start).Append(_borePath.End).Where(t => t != null && !ReferenceEquals(t, _targetPoint));
            DuplicateTargetPoints = others.Any(t => Math.Abs(t.X - distance) < DuplicateTolerance
                && Math.Abs(_borePath.GetTopographyHeight(t.X) - t.Y - depth) < DuplicateTolerance);
            if (DuplicateTargetPoints)
            {
                return false;
            }

            var target = _targetPoint ?? new TargetPoint();
            target.Pitch = pitchRadians;
            target.Azimuth = azimuthRadians;
            var point = new Point3D { X = distance, Y = y, Z = leftRight };
            if (_targetPoint == null)
            {
                target.X = point.X;
                target.Y = point.Y;
                target.Z = point.Z;
                _borePath.AddTarget(target, pitchRadians == null ? PitchType.Unspecified : PitchType.Specified);
            }
            else
            {
                // Moving unlinks the target, so its pitch and azimuth are its own values from now on.
                _borePath.MoveTargetAndSort(target, point);
                target.PitchType = pitchRadians == null ? PitchType.Unspecified : PitchType.Specified;
                target.AzimuthType = azimuthRadians == null ? AzimuthType.Unspecified : AzimuthType.Specified;
                _borePath.AdjustTopographyToCoverAllBorePoints();
            }
            return true;
        }

        /// <summary>
        /// A blank angle is left for the bore design (null); anything else must read as a number
        /// in the rig's angle unit.
        /// </summary>
        private bool TryParseAngle(string text, out double? radians)
        {
            radians = null;
            if (string.IsNullOrWhiteSpace(text))
            {
                return true;
            }
            if (!double.TryParse(text, out var angle))
            {
                return false;
            }
            radians = _unitsService.ConvertToRadians(angle);
            return true;
        }
    }
}
