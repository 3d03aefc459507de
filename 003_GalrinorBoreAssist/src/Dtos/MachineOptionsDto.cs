/*
 * Gathers the full catalogue of equipment choices: machines, rods, drill bits, reamers, pipe types
 * and pipe diameters. Machines point at the rods, drill bits and reamers by id.
 */
using System.Collections.Generic;

namespace Galrinor.BoreAssist.Dtos
{
    public class MachineOptionsDto
    {
        public ICollection<MachineDto> Machines { get; set; }
        public ICollection<RodDto> Rods { get; set; }
        public ICollection<DrillBitDto> DrillBits { get; set; }
        public ICollection<ReamerDto> Reamers { get; set; }
        public ICollection<PipeTypeDto> PipeType { get; set; }
        public ICollection<PipeDiameterDto> PipeDiameter { get; set; }
    }
}
