// Stand-in for the Xamarin.Essentials package: Location and Geolocation. This machine has no
// GPS: the position is read from the environment variable StandInSettings.LocationVariable
// ("latitude,longitude"); with none set (or an unreadable one) there is no position (null).
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public enum GeolocationAccuracy
    {
        Default = 0,
        Lowest = 1,
        Low = 2,
        Medium = 3,
        High = 4,
        Best = 5
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy, TimeSpan timeout)
        {
            DesiredAccuracy = accuracy;
            Timeout = timeout;
        }

        public GeolocationAccuracy DesiredAccuracy { get; set; }
        public TimeSpan Timeout { get; set; }
    }

    public static class Geolocation
    {
        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult(Current());

        /// <summary>
        /// Both methods here return the same position read from the environment, and this stub
        /// ignores the request's accuracy and timeout, unlike Xamarin.Essentials, which uses them
        /// when it takes a fresh fix.
        /// </summary>
        public static Task<Location> GetLocationAsync(GeolocationRequest request) => Task.FromResult(Current());

        static Location Current()
        {
            var text = Environment.GetEnvironmentVariable(StandInSettings.LocationVariable);
            var parts = text?.Split(',');
            if (parts?.Length == 2
                && double.TryParse(parts[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude)
                && double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude))
            {
                return new Location(latitude, longitude);
            }
            return null;
        }
    }
}
