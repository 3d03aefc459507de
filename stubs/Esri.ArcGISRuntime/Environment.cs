// Stands in for the Esri ArcGIS Runtime map library (Esri.ArcGISRuntime: ArcGISRuntimeEnvironment
// and its licence result). No licence key is ever accepted here.
namespace Esri.ArcGISRuntime
{
    public enum LicenseStatus
    {
        Invalid
    }

    public sealed class LicenseResult
    {
        internal LicenseResult(LicenseStatus status)
        {
            LicenseStatus = status;
        }

        public LicenseStatus LicenseStatus { get; }
    }

    public static class ArcGISRuntimeEnvironment
    {
        /// <summary>
        /// The stand-in has no licence service: every key is refused and the runtime stays
        /// unlicensed.
        /// </summary>
        public static LicenseResult SetLicense(string licenseKey)
        {
            return new LicenseResult(LicenseStatus.Invalid);
        }
    }
}
