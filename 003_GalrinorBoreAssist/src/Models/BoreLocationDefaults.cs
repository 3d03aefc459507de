/*
 * Supplies a fixed default map Location, returned as a new object on each call.
 */
namespace Galrinor.BoreAssist.Models
{
    public class BoreLocationDefaults
    {
        public static Location CalrivioFactory()
        {
            return new Location
            {
                Latitude = 41.407858,
                Longitude = -92.873586
            };
        }
    }
}
