/*
 * Marks a titled, coloured point of interest at a location and adds a comment.
 */
namespace Galrinor.BoreAssist.Dtos.BorePlan
{
    class PinpointDto
    {
        public string Title { get; set; }
        public LocationDto Location { get; set; }
        public string Comment { get; set; }
        public string Color { get; set; }
    }
}
