/*
 * Holds the result of checking a bore setup form, one flag per field.
 * BoreSetupViewModelValidator.ValidateRequiredFields sets all twenty flags in one object
 * initializer. IsValid joins them all with AND, so one failed field blocks the whole setup.
 */
namespace BorePlannerLite.ViewModels.Validation
{
    /// <summary>
    /// One flag per bore setup field, true when the field may be saved as it is.
    /// </summary>
    public class BoreSetupValidationResults
    {
        /// <summary>
        /// Flags start false, so a results object built without the validator reports every field
        /// invalid.
        /// </summary>
        public bool BoreNameIsValid { get; set; }
        public bool StartLatitudeValid { get; set; }
        public bool StartLongitudeValid { get; set; }
        public bool EndLatitudeValid { get; set; }
        public bool EndLongitudeValid { get; set; }
        /// <summary>
        /// Set only for a number above zero whose metric value stays within
        /// ValidBoreConstants.MaxCenterLineDistance.
        /// </summary>
        public bool CenterLineDistanceIsValid { get; set; }
        public bool StartElevationValid { get; set; }
        public bool EntryAngleIsValid { get; set; }
        public bool ExitAngleIsValid { get; set; }
        /// <summary>
        /// Both depth flags judge the whole and part texts together, and either one of them is
        /// enough.
        /// </summary>
        public bool StartDepthValid { get; set; }
        public bool EndDepthValid { get; set; }
        public bool RodDiameterValid { get; set; }
        public bool RodLengthValid { get; set; }
        public bool RodBendValid { get; set; }
        public bool FirstRodLengthValid { get; set; }
        public bool DrillBitDiameterValid { get; set; }
        public bool ReamerDiameterValid { get; set; }
        public bool PipeDiameterValid { get; set; }
        public bool PipeThicknessValid { get; set; }
        /// <summary>
        /// Unlike the depths, the bend radius may be left blank.
        /// </summary>
        public bool PipeBendRadiusValid { get; set; }

        /// <summary>
        /// True when every field is valid.
        /// </summary>
        public bool IsValid =>
            BoreNameIsValid && StartLatitudeValid && StartLongitudeValid && EndLatitudeValid && EndLongitudeValid
            && CenterLineDistanceIsValid && StartElevationValid && EntryAngleIsValid && ExitAngleIsValid
            && StartDepthValid && EndDepthValid && RodDiameterValid && RodLengthValid && RodBendValid
            && FirstRodLengthValid && DrillBitDiameterValid && ReamerDiameterValid && PipeDiameterValid
            && PipeThicknessValid && PipeBendRadiusValid;
    }
}
