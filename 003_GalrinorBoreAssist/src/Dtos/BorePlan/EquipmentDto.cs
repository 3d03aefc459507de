/*
 * Lists the drilling equipment of a bore plan, including rod lengths, tooling and pipe ids, bend
 * limits and diameters, all as strings that readers must parse.
 */
namespace Galrinor.BoreAssist.Dtos.BorePlan
{
    class EquipmentDto
    {
        public string RodLength { get; set; }
        /// <summary>
        /// Kept apart from RodLength because the distance math gives the first rod its own length
        /// before every later rod.
        /// </summary>
        public string FirstRodLength { get; set; }
        public string MachineId { get; set; }
        public string RodId { get; set; }
        public string DrillBitToolingId { get; set; }
        public string PipeTypeId { get; set; }
        public string ReamerToolingId { get; set; }
        public string PipeBendLimit { get; set; }
        public string RodBendLimit { get; set; }
        public string RodDiameter { get; set; }
        public string PipeDiameter { get; set; }
        public string PipeThickness { get; set; }
        public string ReamerDiameter { get; set; }
        public string DrillBitDiameter { get; set; }
    }
}
