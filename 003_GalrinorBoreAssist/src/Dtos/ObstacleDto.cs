/*
 * Describes an obstacle in the design-file format as flat strings: id, label, type, geographic and
 * local position, size, colour and accuracy. Type, colour, comments and both accuracy values are
 * always written, as JSON null when unset, while the rest follow the serializer settings.
 */
using Newtonsoft.Json;

namespace Galrinor.BoreAssist.Dtos
{
    class ObstacleDto
    {
        public string ObstacleId { get; set; }
        public string Label { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string ObstacleType { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string Height { get; set; }
        public string Length { get; set; }
        public string Width { get; set; }
        /// <summary>
        /// Local X, Y and Z sit beside Latitude and Longitude, so one obstacle carries both
        /// coordinate systems.
        /// </summary>
        public string X { get; set; }
        public string Y { get; set; }
        public string Z { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string ObstacleColor { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string ObstacleColorHex { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string Comments { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string ElevationAccuracy { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string GpsAccuracy { get; set; }
    }
}
