/*
 * Checks a bore setup view model's required fields and returns a results object, and checks
 * whether a center-line distance typed as text is valid.
 */
namespace BorePlannerLite.ViewModels.Validation
{
    public interface IBoreSetupViewModelValidator
    {
        BoreSetupValidationResults ValidateRequiredFields(BoreSetupViewModel vm);
        bool IsValidCenterLineDistance(string stringValue);
    }
}
