/*
 * Pairs a point with pitch and azimuth values, and each value comes with its own type string.
 */
namespace Galrinor.BoreAssist.Dtos.BorePlan
{
    class TargetPointDto
    {
        public PointDto Point { get; set; }
        public string PitchType { get; set; }
        public string Pitch { get; set; }
        public string AzimuthType { get; set; }
        public string Azimuth { get; set; }
    }
}
