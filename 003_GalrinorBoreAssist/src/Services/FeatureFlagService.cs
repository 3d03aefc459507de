/*
 * Answers feature-flag questions for one user through a process-wide instance. Setup fills that
 * instance with the real user; without it, a Base tier user is used.
 */
using System;
using Galrinor.BoreAssist.Enums;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.Services
{
    public class FeatureFlagService
    {
        private static Lazy<FeatureFlagService> _instance;

        private readonly UserInformation _userInfo;

        private FeatureFlagService(UserInformation userInfo)
        {
            _userInfo = userInfo;
        }

        /// <summary>
        /// Replaces any earlier instance, including the fallback, so later reads of Instance use
        /// this user.
        /// </summary>
        public static void Setup(UserInformation userInfo)
        {
            _instance = new Lazy<FeatureFlagService>(() => new FeatureFlagService(userInfo));
        }

        /// <summary>
        /// If Setup has not run, the first read installs a Base tier user whose name fields are
        /// Unknown. The Lazy builds the service on its first Value access.
        /// </summary>
        public static FeatureFlagService Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Lazy<FeatureFlagService>(() => new FeatureFlagService(new UserInformation(UserTier.Base, "Unknown", "Unknown", "", "")));
                }

                return _instance.Value;
            }
        }

        /// <summary>
        /// The decision is made by the flag itself, given the stored user.
        /// </summary>
        public bool CanI(FeatureFlag flag)
        {
            return flag.CanI(_userInfo);
        }
    }
}
