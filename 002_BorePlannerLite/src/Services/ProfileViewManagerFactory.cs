/*
 * Creates a ProfileViewManager from the given scale, point converter, worksite and rig
 * configuration, passing each of them straight through, so callers depend on the factory interface
 * instead of the concrete manager.
 */
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.ProfileView;

namespace BorePlannerLite.Services
{
    /// <summary>
    /// Builds the core library's profile-view manager.
    /// </summary>
    public class ProfileViewManagerFactory : IProfileViewManagerFactory
    {
        public IProfileViewManager CreateManager(float scale, IPointConverter converter, Worksite worksite, RigConfiguration config)
        {
            return new ProfileViewManager(scale, converter, worksite, config);
        }
    }
}
