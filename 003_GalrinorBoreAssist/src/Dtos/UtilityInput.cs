/*
 * Holds a utility placed along the bore path by distance and depth, with its clearance radius and
 * diameter, all as floats.
 */
namespace Galrinor.BoreAssist.Dtos
{
    public class UtilityInput
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public float DistanceAlongBorePath { get; set; }
        public float Depth { get; set; }
        public float ClearanceRadius { get; set; }
        public float Diameter { get; set; }
    }
}
