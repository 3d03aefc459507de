/*
 * Carries the equipment settings of a target bore plan in the design-file format, with every value
 * kept as a string. RodLength and FirstRodLength follow the serializer's own null setting. Every
 * other property forces a JSON null, so its key is present even when no value was chosen.
 */
using Newtonsoft.Json;

namespace Galrinor.BoreAssist.Dtos
{
    class Equipment
    {
        /// <summary>
        /// If the serializer is set to ignore nulls, an unset RodLength or FirstRodLength drops out
        /// of the output, unlike the fields below.
        /// </summary>
        public string RodLength { get; set; }
        public string FirstRodLength { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string MachineId { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string RodId { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string DrillBitToolingId { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string PipeTypeId { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string ReamerToolingId { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string PipeBendLimit { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string RodBendLimit { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string RodDiameter { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string PipeDiameter { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string PipeThickness { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string ReamerDiameter { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string DrillBitDiameter { get; set; }
    }
}
