/*
 * Describes an obstacle in the plan export by identity, location, depth, type, colour and size,
 * with an optional outline.
 */
namespace Galrinor.BoreAssist.Dtos.BorePlan
{
    class ObstacleDto
    {
        public string Id { get; set; }
        public LocationDto Location { get; set; }
        public string Depth { get; set; }
        public string Type { get; set; }
        public string Color { get; set; }
        public string ColorHex { get; set; }
        public string Label { get; set; }
        public string Comments { get; set; }
        public string Height { get; set; }
        public string Width { get; set; }
        public string Length { get; set; }
        /// <summary>
        /// The outline polygon, given in addition to the single Location.
        /// </summary>
        public LocationDto[] Vertices { get; set; }
    }
}
