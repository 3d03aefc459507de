/*
 * Plain holder for a maximum, minimum and depth value, with no checks between them.
 */
namespace Galrinor.BoreAssist.Models
{
    public class BoreVerticalDimensions
    {
        public double Max { get; set; }
        public double Min { get; set; }
        public double Depth { get; set; }
    }
}
