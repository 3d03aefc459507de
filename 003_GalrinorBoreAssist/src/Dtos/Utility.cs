/*
 * Describes a buried utility in the design-file format by label, type, size, clearance and its
 * data points. ClientCode and FullName are always written, as null when unset.
 */
using Newtonsoft.Json;

namespace Galrinor.BoreAssist.Dtos
{
    class Utility
    {
        public string Label { get; set; }
        public string UtilityType { get; set; }
        public string Diameter { get; set; }
        public string Clearance { get; set; }
        /// <summary>
        /// All data points for a given utility
        /// </summary>
        public UtilityPoint[] UtilityDataPoints { get; set; }
        public string UtilityId { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string ClientCode { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string FullName { get; set; }
    }
}
