/*
 * Top-level record of a bore-plan export, holding project details and arrays of bore plans,
 * utilities, obstacles, annotations, pinpoints and tie-downs for one worksite.
 */
using Newtonsoft.Json;

namespace Galrinor.BoreAssist.Dtos.BorePlan
{
    class BorePlanWorksiteDto
    {
        public string Filename { get; set; }
        public string ProjectId { get; set; }
        public string ProjectTitle { get; set; }
        public string ProjectCustomer { get; set; }
        public string ProjectLocation { get; set; }
        public BorePlanDto[] BorePlans { get; set; }
        public UtilityDto[] Utilities { get; set; }
        public ObstacleDto[] Obstacles { get; set; }
        public AnnotationDto[] Annotations { get; set; }
        public PinpointDto[] Pinpoints { get; set; }
        public TieDownDto[] TieDowns { get; set; }
        /// <summary>
        /// Json.NET writes this public field under the key "$schema" because public fields are
        /// serialized by default, and it starts with a fixed value.
        /// </summary>
        [JsonProperty(PropertyName = "$schema")]
        public string schema = "http://schemas.example/BorePlanExport#0.0.1";
    }
}
