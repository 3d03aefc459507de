/*
 * Gathers the app's settings as read-write strings: a map license key, manual and EULA links, an
 * app key, and OAuth client, endpoint, callback and account-creation values. The offline login
 * allowance is also a string, so callers must parse it themselves.
 */
namespace BorePlannerLite.Services
{
    public interface IConfiguration
    {
        string ESRI_PRODUCTION_LICENSE_KEY { get; set; }
        string MANUAL_URL { get; set; }
        string EULA_URL { get; set; }
        string APP_KEY { get; set; }
        string OAUTH_CLIENTID { get; set; }
        string OAUTH_CLIENTSECRET { get; set; }
        string OAUTH_AUTH_URI { get; set; }
        string OAUTH_TOKEN_URI { get; set; }
        string OAUTH_USERINFO_URI { get; set; }
        string OAUTH_CALLBACK_URI { get; set; }
        string OAUTH_CREATE_ACCOUNT { get; set; }
        string OFFLINE_LOGIN_ALLOWANCE { get; set; }
    }
}
