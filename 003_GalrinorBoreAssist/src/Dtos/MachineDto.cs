/*
 * Describes a drilling machine and its default rod, and lists the ids of the rods, drill bits and
 * reamers it can use.
 */
using System.Collections.Generic;

namespace Galrinor.BoreAssist.Dtos
{
    public class MachineDto
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string DefaultRod { get; set; }
        public ICollection<string> AvailableRodIds { get; set; }
        public ICollection<string> AvailableDrillBitIds { get; set; }
        public ICollection<string> AvailableReamerIds { get; set; }
    }
}
