/*
 * Asynchronously fetches a location as a Xamarin.Essentials Location.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace BorePlannerLite.Services
{
    public interface ILocationService
    {
        Task<Location> GetLocation();
    }
}
