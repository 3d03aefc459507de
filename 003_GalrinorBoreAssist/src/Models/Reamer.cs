/*
 * Describes a reamer and its connections; Diameter is nullable, so an unknown size stays null
 * rather than zero.
 */
namespace Galrinor.BoreAssist.Models
{
    public class Reamer
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string ReamerType { get; set; }

        public double? Diameter { get; set; }

        public string FrontConnection { get; set; }

        public string RearConnection { get; set; }

        public bool Enabled { get; set; }
    }
}
