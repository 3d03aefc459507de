/*
 * Describes one drill bit option by id, name, brand and size, and keeps Enabled as text rather
 * than a boolean.
 */
namespace Galrinor.BoreAssist.Dtos
{
    public class DrillBitDto
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Brand { get; set; }
        public string Diameter { get; set; }
        public string Length { get; set; }
        public string Enabled { get; set; }
    }
}
