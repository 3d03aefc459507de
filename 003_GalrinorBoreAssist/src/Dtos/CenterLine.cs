/*
 * Holds the start and end coordinates of a bore's straight centre line.
 */
namespace Galrinor.BoreAssist.Dtos
{
    class CenterLine
    {
        public Coordinate Start { get; set; }
        public Coordinate End { get; set; }
    }
}
