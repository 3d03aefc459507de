/*
 * Plain data for a drill bit: id, name, brand, optional diameter and length, and an enabled flag.
 */
namespace Galrinor.BoreAssist.Models
{
    public class DrillBit
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Brand { get; set; }
        public double? Diameter { get; set; }

        public double? Length { get; set; }
        public bool Enabled { get; set; }
    }
}
