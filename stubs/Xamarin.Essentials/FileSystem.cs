// Stand-in for the Xamarin.Essentials package: FileSystem. The app's private data directory is
// the stand-in's one data folder (StandInSettings.DataFolder).
namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        /// <summary>Where the app keeps its own files; the data folder.</summary>
        public static string AppDataDirectory => StandInSettings.DataFolder;
    }
}
