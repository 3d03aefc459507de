/*
 * Holds a point both as local X, Y and Z values and as a geographic location with a depth.
 */
namespace Galrinor.BoreAssist.Dtos.BorePlan
{
    class PointDto
    {
        public string X { get; set; }
        public string Y { get; set; }
        public string Z { get; set; }

        public LocationDto Location { get; set; }
        public string Depth { get; set; }
    }
}
