/*
 * Describes a rod's size, bend radius and upset; only Id is nullable, and the other numbers
 * default to zero.
 */
namespace Galrinor.BoreAssist.Models
{
    public class Rod
    {
        public int? Id { get; set; }

        public string Name { get; set; }

        public double Diameter { get; set; }

        public double Length { get; set; }

        public double BendRadius { get; set; }

        public double WallThickness { get; set; }

        public double Upset { get; set; }

        public bool Enabled { get; set; }
    }
}
