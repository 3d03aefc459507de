/*
 * Top-level record of a bore-assist design file, holding project details and one target bore plan,
 * plus a fixed "$schema" key written with the document.
 */
using Newtonsoft.Json;

namespace Galrinor.BoreAssist.Dtos
{
    class DesignFileDto
    {
        public string id { get; set; }
        public string DORROVANVersion { get; set; }
        public string ProjectId { get; set; }
        public string ProjectTitle { get; set; }
        public string ProjectCustomer { get; set; }
        public string ProjectLocation { get; set; }
        public TargetBorePlan TargetBorePlan { get; set; }
        [JsonProperty(PropertyName = "$schema")]
        public string schema = "http://schemas.example/BoreAssistExport#1.1.6";
    }
}
