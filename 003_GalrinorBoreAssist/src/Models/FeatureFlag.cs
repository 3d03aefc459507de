/*
 * Gates a feature behind a minimum user tier; each instance is held in a static field such as
 * Have3DBores.
 */
using Galrinor.BoreAssist.Enums;

namespace Galrinor.BoreAssist.Models
{
    public class FeatureFlag
    {
        private readonly UserTier _minimumTier;
        private readonly string _description;

        private FeatureFlag(UserTier userTier, string description)
        {
            _minimumTier = userTier;
            _description = description;
        }

        /// <summary>
        /// Compares enum values, so any tier whose value is at or above the minimum's passes.
        /// </summary>
        public bool CanI(UserInformation userInfo)
        {
            return _minimumTier <= userInfo.UserTier;
        }

        public static FeatureFlag Have3DBores = new FeatureFlag(UserTier.Silver, "The user can create bores with changes in the Z axis.");
    }
}
