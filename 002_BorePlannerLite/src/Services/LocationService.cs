using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace BorePlannerLite.Services
{
    /// <summary>
    /// The device position through Geolocation: the last known one, else a fresh fix. Without a
    /// position, or when the device refuses (no permission, no GPS), the result is null.
    /// </summary>
    public class LocationService : ILocationService
    {
        public async Task<Location> GetLocation()
        {
            try
            {
                return await Geolocation.GetLastKnownLocationAsync()
                    ?? await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10)));
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
