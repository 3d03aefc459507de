/*
 * Shapes one bore plan for the design file: its centre line, topography, target points, utilities,
 * obstacles, equipment, potholes and finalize data. Properties marked NullValueHandling.Include
 * are written as JSON null when unset instead of being dropped.
 */
using Newtonsoft.Json;
using Galrinor.BoreAssist.Serializers;

namespace Galrinor.BoreAssist.Dtos
{
    class TargetBorePlan
    {
        public string BoreLineName { get; set; }
        /// <summary>
        /// Written under the key CenterLineWkt in whatever form CenterLineConverter produces,
        /// instead of the default nested Start and End object.
        /// </summary>
        [JsonConverter(typeof(CenterLineConverter))]
        [JsonProperty("CenterLineWkt", NullValueHandling = NullValueHandling.Include)]
        public CenterLine CenterLine { get; set; }
        public TopographyPoint[] TopographyDataPoints { get; set; }
        public TargetPoint[] TargetDataPoints { get; set; }
        public Utility[] Utilities { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public ObstacleDto[] Obstacles { get; set; }
        public string BoreLineId { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string StartElevation { get; set; }
        public Equipment Equipment { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public BoreAssistFinalizeData BoreAssistFinalizeData { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public PotholeDto[] Potholes { get; set; }
    }
}
