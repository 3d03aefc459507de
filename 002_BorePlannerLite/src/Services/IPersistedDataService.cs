/*
 * Reads the current EULA version string and saves an accepted version string.
 */
namespace BorePlannerLite.Services
{
    public interface IPersistedDataService
    {
        string CurrentEulaVersion();
        void SaveAcceptedEulaVersion(string version);
    }
}
