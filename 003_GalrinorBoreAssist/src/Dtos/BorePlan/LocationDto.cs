/*
 * Holds a geographic position with its elevation and the accuracy of each, all as text.
 */
namespace Galrinor.BoreAssist.Dtos.BorePlan
{
    class LocationDto
    {
        public string Latitude { get; set; }
        public string Longitude { get; set; }

        public string Elevation { get; set; }

        public string ElevationAccuracy { get; set; }

        public string GpsAccuracy { get; set; }
    }
}
