// Stand-in for the Xamarin.Essentials package: Connectivity.NetworkAccess. This machine reports
// Internet unless the environment variable StandInSettings.NetworkAccessVariable names another
// NetworkAccess value (e.g. None, to try an offline start).
using System;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess
        {
            get
            {
                var text = Environment.GetEnvironmentVariable(StandInSettings.NetworkAccessVariable);
                return Enum.TryParse(text, true, out NetworkAccess access) ? access : NetworkAccess.Internet;
            }
        }
    }
}
