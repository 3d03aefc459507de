/*
 * Pairs a text note with the location where it is placed.
 */
namespace Galrinor.BoreAssist.Dtos.BorePlan
{

    class AnnotationDto
    {
        public LocationDto Location { get; set; }
        public string Text { get; set; }
    }
}
