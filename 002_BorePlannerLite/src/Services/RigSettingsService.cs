using Galrinor.BoreAssist.Models;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace BorePlannerLite.Services
{
    /// <summary>
    /// Keeps the rig settings as JSON in the app preferences. With nothing saved yet the defaults
    /// apply: imperial distances, angles in degrees, WGS84, and no machine, rod or first rod length
    /// chosen.
    /// </summary>
    public class RigSettingsService : IRigSettingsService
    {
        private const string RigConfigurationKey = "RigConfiguration";

        public RigConfiguration GetRigConfiguration()
        {
            var json = Preferences.Get(RigConfigurationKey, null);
            return json == null ? new RigConfiguration() : JsonConvert.DeserializeObject<RigConfiguration>(json);
        }

        public void SaveRigConfiguration(RigConfiguration config)
        {
            Preferences.Set(RigConfigurationKey, JsonConvert.SerializeObject(config));
        }
    }
}
