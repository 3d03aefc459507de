// Stand-in for the Xamarin.Essentials package: SecureStorage and Preferences. Both keep one file
// per key under the data folder (StandInSettings.DataFolder): "secure_storage" and "preferences".
// Nothing is encrypted; this machine has no key store.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        static readonly KeyFiles files = new KeyFiles("secure_storage");

        public static Task<string> GetAsync(string key) => Task.FromResult(files.Read(key));

        /// <summary>
        /// A null value is not refused here, unlike Xamarin.Essentials, where
        /// SecureStorage.SetAsync throws ArgumentNullException for a null value.
        /// </summary>
        public static Task SetAsync(string key, string value)
        {
            files.Write(key, value);
            return Task.CompletedTask;
        }

        public static bool Remove(string key) => files.Delete(key);
    }

    public static class Preferences
    {
        static readonly KeyFiles files = new KeyFiles("preferences");

        public static bool ContainsKey(string key) => files.Read(key) != null;

        public static bool Get(string key, bool defaultValue) =>
            bool.TryParse(files.Read(key), out var value) ? value : defaultValue;

        public static string Get(string key, string defaultValue) => files.Read(key) ?? defaultValue;

        public static void Set(string key, bool value) => files.Write(key, value.ToString());

        public static void Set(string key, string value)
        {
            if (value == null)
                files.Delete(key);
            else
                files.Write(key, value);
        }
    }

    /// <summary>One text file per key in a subfolder of the data folder.</summary>
    class KeyFiles
    {
        readonly string subfolder;
        readonly object gate = new object();

        public KeyFiles(string subfolder)
        {
            this.subfolder = subfolder;
        }

        string PathOf(string key) =>
            Path.Combine(StandInSettings.DataFolder, subfolder, Uri.EscapeDataString(key));

        public string Read(string key)
        {
            lock (gate)
            {
                var path = PathOf(key);
                return File.Exists(path) ? File.ReadAllText(path) : null;
            }
        }

        public void Write(string key, string value)
        {
            lock (gate)
            {
                var path = PathOf(key);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, value);
            }
        }

        public bool Delete(string key)
        {
            lock (gate)
            {
                var path = PathOf(key);
                if (!File.Exists(path))
                    return false;
                File.Delete(path);
                return true;
            }
        }
    }
}
