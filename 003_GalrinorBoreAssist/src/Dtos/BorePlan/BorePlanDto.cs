/*
 * Describes one bore plan in the plan-export shape: its identity, equipment, start and end
 * locations, topography samples and the target points between Start and End.
 */
namespace Galrinor.BoreAssist.Dtos.BorePlan
{
    class BorePlanDto
    {
        public string Id { get; set; }

        public string BoreLineId { get; set; }
        public string BoreLineName { get; set; }
        public string Comments { get; set; }
        public BoreAssistFinalizeData BoreAssistFinalizeData { get; set; }
        public EquipmentDto Equipment { get; set; }
        public LocationDto StartLocation { get; set; }
        public LocationDto EndLocation { get; set; }
        /// <summary>
        /// Terrain sample points, held apart from the steering targets below.
        /// </summary>
        public PointDto[] Topography { get; set; }
        public TargetPointDto Start { get; set; }
        public TargetPointDto End { get; set; }
        public TargetPointDto[] TargetPoints { get; set; }
    }
}
