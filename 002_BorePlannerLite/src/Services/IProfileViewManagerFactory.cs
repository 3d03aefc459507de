/*
 * Builds a profile view manager from a drawing scale, a point converter, a worksite and a rig
 * configuration.
 */
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.ProfileView;

namespace BorePlannerLite.Services
{
    public interface IProfileViewManagerFactory
    {
        IProfileViewManager CreateManager(float scale, IPointConverter converter, Worksite worksite, RigConfiguration config);
    }
}
