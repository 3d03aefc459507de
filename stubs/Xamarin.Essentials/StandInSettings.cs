// Stand-in for the Xamarin.Essentials package (no counterpart in it): the names of the
// environment variables this stand-in reads, and the one data folder where it keeps preferences
// and secure storage. The host and the tests use these names rather than spelling them again.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class StandInSettings
    {
        /// <summary>Folder for the app's data; default ~/.boreplanner.</summary>
        public const string DataFolderVariable = "BOREPLANNER_DATA";

        /// <summary>A <see cref="NetworkAccess"/> name (e.g. None for an offline start); default Internet.</summary>
        public const string NetworkAccessVariable = "BOREPLANNER_NETWORK";

        /// <summary>The device position as "latitude,longitude" (invariant culture); unset means no position.</summary>
        public const string LocationVariable = "BOREPLANNER_LOCATION";

        /// <summary>The data folder, read from <see cref="DataFolderVariable"/> on every use.</summary>
        public static string DataFolder
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable(DataFolderVariable);
                return string.IsNullOrWhiteSpace(folder)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".boreplanner")
                    : folder;
            }
        }
    }
}
