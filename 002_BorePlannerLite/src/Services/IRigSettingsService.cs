/*
 * Gets the current rig configuration and saves a replacement configuration.
 */
using Galrinor.BoreAssist.Models;

namespace BorePlannerLite.Services
{
    public interface IRigSettingsService
    {
        RigConfiguration GetRigConfiguration();
        void SaveRigConfiguration(RigConfiguration config);
    }
}
