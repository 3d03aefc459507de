/*
 * Exposes the running app's version as a plain string.
 */
namespace BorePlannerLite.Services
{
    public interface IAppVersion
    {
        string GetVersion();
    }
}
