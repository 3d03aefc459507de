/*
 * One point on a utility's path, made of a location and its depth.
 */
namespace Galrinor.BoreAssist.Dtos.BorePlan
{
    class UtilityPointDto
    {
        public LocationDto Location { get; set; }
        public string Depth { get; set; }
    }
}
