using Xamarin.Essentials;

namespace BorePlannerLite.Services
{
    /// <summary>
    /// Keeps the accepted licence agreement version in the app's preferences.
    /// </summary>
    public class PersistedDataService : IPersistedDataService
    {
        private const string ACCEPTED_EULA_VERSION = "AcceptedEulaVersion";

        /// <summary>
        /// The version last accepted; null when none has been accepted.
        /// </summary>
        public string CurrentEulaVersion()
        {
            return Preferences.Get(ACCEPTED_EULA_VERSION, null);
        }

        public void SaveAcceptedEulaVersion(string version)
        {
            Preferences.Set(ACCEPTED_EULA_VERSION, version);
        }
    }
}
