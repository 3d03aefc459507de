using BorePlannerLite.Services;
using Galrinor.BoreAssist.Services;
using Galrinor.BoreAssist.Validators;

namespace BorePlannerLite.ViewModels.Validation
{
    /// <summary>
    /// The bore setup rules. Required: a name, both ends' coordinates, the centre line distance,
    /// both depths, the rod length and the first rod length. The other numbers may be left empty.
    /// Lengths, depths and diameters are not negative; only the start elevation and the angles may
    /// be.
    /// </summary>
    public class BoreSetupViewModelValidator : IBoreSetupViewModelValidator
    {
        private static readonly NumericStringInputValidator OptionalNumber = new NumericStringInputValidator { Nullable = true };
        private static readonly NumericStringInputValidator OptionalSize = new NumericStringInputValidator { Nullable = true, Minimum = 0 };
        private static readonly NumericStringInputValidator OptionalCount = new NumericStringInputValidator { Nullable = true, Minimum = 0, IntOnly = true };
        private readonly UnitsService _units;

        public BoreSetupViewModelValidator(IRigSettingsService rigSettingsService)
        {
            _units = new UnitsService(rigSettingsService.GetRigConfiguration());
        }

        public BoreSetupValidationResults ValidateRequiredFields(BoreSetupViewModel vm)
        {
            return new BoreSetupValidationResults
            {
                BoreNameIsValid = !string.IsNullOrWhiteSpace(vm.BoreName),
                StartLatitudeValid = IsWithin(vm.StartLatitude, 90),
                StartLongitudeValid = IsWithin(vm.StartLongitude, 180),
                EndLatitudeValid = IsWithin(vm.EndLatitude, 90),
                EndLongitudeValid = IsWithin(vm.EndLongitude, 180),
                CenterLineDistanceIsValid = IsValidCenterLineDistance(vm.CenterLineDistance),
                StartElevationValid = OptionalNumber.IsValid(vm.StartElevation),
                EntryAngleIsValid = OptionalNumber.IsValid(vm.EntryAngle),
                ExitAngleIsValid = OptionalNumber.IsValid(vm.ExitAngle),
                StartDepthValid = IsValidWholeAndPart(vm.StartDepthWhole, vm.StartDepthPart, true),
                EndDepthValid = IsValidWholeAndPart(vm.EndDepthWhole, vm.EndDepthPart, true),
                RodDiameterValid = OptionalSize.IsValid(vm.RodDiameter),
                RodLengthValid = IsPositive(vm.RodLength),
                RodBendValid = OptionalSize.IsValid(vm.RodBend),
                FirstRodLengthValid = IsPositive(vm.FirstRodLength),
                DrillBitDiameterValid = OptionalSize.IsValid(vm.DrillBitDiameter),
                ReamerDiameterValid = OptionalSize.IsValid(vm.ReamerDiameter),
                PipeDiameterValid = OptionalSize.IsValid(vm.PipeDiameter),
                PipeThicknessValid = OptionalSize.IsValid(vm.PipeThickness),
                PipeBendRadiusValid = IsValidWholeAndPart(vm.PipeBendRadiusWhole, vm.PipeBendRadiusPart, false)
            };
        }

        /// <summary>
        /// A number above 0, in the rig's distance unit, that is at most
        /// ValidBoreConstants.MaxCenterLineDistance once converted to metres.
        /// </summary>
        public bool IsValidCenterLineDistance(string stringValue)
        {
            return double.TryParse(stringValue, out var distance) && distance > 0 && _units.ConvertToMetricDoubleValue(distance) <= ValidBoreConstants.MaxCenterLineDistance;
        }

        /// <summary>
        /// A coordinate in degrees, given and not beyond the limit either way.
        /// </summary>
        private static bool IsWithin(double? coordinate, double limit)
        {
            return coordinate is double degrees && -limit <= degrees && degrees <= limit;
        }

        private static bool IsPositive(string stringValue)
        {
            return double.TryParse(stringValue, out var value) && value > 0;
        }

        /// <summary>
        /// Whole and part units as whole numbers of at least 0; a required value needs one of the
        /// two.
        /// </summary>
        private static bool IsValidWholeAndPart(string whole, string part, bool isRequired)
        {
            var isGiven = !string.IsNullOrEmpty(whole) || !string.IsNullOrEmpty(part);
            return OptionalCount.IsValid(whole) && OptionalCount.IsValid(part) && (isGiven || !isRequired);
        }
    }
}
