/*
 * A terrain sample kept as an X and Y pair of strings.
 */
namespace Galrinor.BoreAssist.Dtos
{
    class TopographyPoint
    {
        public string X { get; set; }
        public string Y { get; set; }
    }
}
