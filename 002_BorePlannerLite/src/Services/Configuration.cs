using System.IO;
using Newtonsoft.Json;

namespace BorePlannerLite.Services
{
    /// <summary>
    /// The app's keys and endpoints, read from the settings file shipped with the app (settings.json,
    /// one string per property).
    /// </summary>
    public class Configuration : IConfiguration
    {
        public string ESRI_PRODUCTION_LICENSE_KEY { get; set; }
        public string MANUAL_URL { get; set; }
        public string EULA_URL { get; set; }
        public string APP_KEY { get; set; }
        public string OAUTH_CLIENTID { get; set; }
        public string OAUTH_CLIENTSECRET { get; set; }
        public string OAUTH_AUTH_URI { get; set; }
        public string OAUTH_TOKEN_URI { get; set; }
        public string OAUTH_USERINFO_URI { get; set; }
        public string OAUTH_CALLBACK_URI { get; set; }
        public string OAUTH_CREATE_ACCOUNT { get; set; }
        public string OFFLINE_LOGIN_ALLOWANCE { get; set; }

        public static Configuration Load(string path)
        {
            return JsonConvert.DeserializeObject<Configuration>(File.ReadAllText(path));
        }
    }
}
