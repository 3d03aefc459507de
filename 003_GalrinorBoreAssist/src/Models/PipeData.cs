/*
 * Two id-and-name pairs for pipe diameters and pipe types, with no behaviour.
 */
namespace Galrinor.BoreAssist.Models
{
    public class PipeDiameter
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class PipeType
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
