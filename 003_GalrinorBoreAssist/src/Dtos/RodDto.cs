/*
 * Describes one drill rod option by size, length, bend radius, wall and upset values, and keeps
 * Enabled as text.
 */
namespace Galrinor.BoreAssist.Dtos
{
    public class RodDto
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Diameter { get; set; }
        public string Length { get; set; }
        public string BendRadius { get; set; }
        public string WallThinkness { get; set; }
        public string Upset { get; set; }
        public string Enabled { get; set; }
    }
}
