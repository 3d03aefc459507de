/*
 * Holds one row of a rod table as strings: rod number, distance, left-right value, length,
 * elevation, depth, pitch, azimuth and bend radius, plus a Highlight value.
 */
namespace Galrinor.BoreAssist.Dtos
{
    public class RodTableValues
    {
        public string RodNumber { get; set; }
        public string Distance { get; set; }
        public string LeftRight { get; set; }
        public string Length { get; set; }
        public string Elevation { get; set; }
        public string Depth { get; set; }
        public string Pitch { get; set; }
        public string Azimuth { get; set; }
        public string BendRadius { get; set; }
        public Highlight Highlight { get; set; }
    }
}
