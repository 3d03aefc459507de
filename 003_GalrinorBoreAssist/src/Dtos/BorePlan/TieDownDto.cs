/*
 * Records a titled tie-down with start and end locations, each with its own notes.
 */
namespace Galrinor.BoreAssist.Dtos.BorePlan
{
    class TieDownDto
    {
        public string Title { get; set; }
        public LocationDto StartLocation { get; set; }
        public string StartNotes { get; set; }
        public LocationDto EndLocation { get; set; }
        public string EndNotes { get; set; }
    }
}
