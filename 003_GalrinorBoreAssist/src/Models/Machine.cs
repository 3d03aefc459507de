/*
 * Data holders for machine setup: a Machine lists the ids of the rods, drill bits and reamers it
 * can use, and MachineOptions gathers the lists of those items and pipe choices.
 */
using System.Collections.Generic;

namespace Galrinor.BoreAssist.Models
{
    public class Machine
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public int DefaultRod { get; set; }

        /// <summary>
        /// Rod ids are nullable here, as Rod.Id is, while drill bit and reamer ids are plain ints.
        /// </summary>
        public ICollection<int?> AvailableRodIds { get; set; }

        public ICollection<int> AvailableDrillBitIds { get; set; }

        public ICollection<int> AvailableReamerIds { get; set; }
    }

    public class MachineOptions
    {
        public ICollection<Machine> Machines { get; set; }
        public ICollection<Rod> Rods { get; set; }
        public ICollection<DrillBit> DrillBits { get; set; }
        public ICollection<Reamer> Reamers { get; set; }
        public ICollection<PipeType> PipeTypes { get; set; }
        public ICollection<PipeDiameter> PipeDiameters { get; set; }
    }
}
