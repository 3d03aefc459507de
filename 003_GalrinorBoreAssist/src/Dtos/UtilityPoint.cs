/*
 * One point on a utility's path, held both as local X, Y and Z and as latitude and longitude. Both
 * accuracy values are always written, as null when unset.
 */
using Newtonsoft.Json;

namespace Galrinor.BoreAssist.Dtos
{
    class UtilityPoint
    {
        public string X { get; set; }
        public string Y { get; set; }
        public string Z { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string GpsAccuracy { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string ElevationAccuracy { get; set; }
    }
}
