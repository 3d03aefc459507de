/*
 * Describes a buried utility in the plan export by label, diameter, clearance and type, and gives
 * its path as a series of located points with depth.
 */
namespace Galrinor.BoreAssist.Dtos.BorePlan
{
    class UtilityDto
    {
        public string Id { get; set; }
        public string Label { get; set; }
        public string Diameter { get; set; }
        public string Clearance { get; set; }
        public string ClientCode { get; set; }
        public string Type { get; set; }
        public string FullName { get; set; }
        public UtilityPointDto[] Points { get; set; }
    }
}
