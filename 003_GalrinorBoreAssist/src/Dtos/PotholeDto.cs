/*
 * Describes a pothole by location, diameter and comments, and lists the utilities that cross it.
 * Comments is always written, as JSON null when unset.
 */
using Newtonsoft.Json;

namespace Galrinor.BoreAssist.Dtos
{
    public class PotholeDto
    {
        public string PotholeId { get; set; }
        public string Label { get; set; }
        public string Diameter { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
		public string Comments { get; set; }
		public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string X { get; set; }
        public string Y { get; set; }
        public string Z { get; set; }
        public PotholeIntersectionDto[] Intersections { get; set; }
    }
    /// <summary>
    /// One utility met in a pothole, recorded by type id, diameter and clearance, with Y as its
    /// only coordinate.
    /// </summary>
    public class PotholeIntersectionDto
    {
        public string ID { get; set; }
        public string UtilityTypeId { get; set; }
        public string Diameter { get; set; }
        public string Clearance { get; set; }
        public string Y { get; set; }

    }
}
