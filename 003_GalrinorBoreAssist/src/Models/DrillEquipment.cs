/*
 * Holds drill equipment settings: rod lengths, selected tooling ids, optional diameters and bend
 * limits. MaxRadius gives the largest radius among the rod, bit, pipe and reamer, never below
 * 0.001.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galrinor.BoreAssist.Models
{
    public class DrillEquipment
    {
        public double RodLength { get; set; }
        public double FirstRodLength { get; set; }
        public string MachineId { get; set; }
        public string RodId { get; set; }
        public string DrillBitToolingId { get; set; }
        public double? DrillBitDiameter { get; set; }
        public string PipeTypeId { get; set; }
        public string ReamerToolingId { get; set; }
        public double? ReamerDiameter { get; set; }
        public double? PipeBendLimit { get; set; }
        public double? RodBendLimit { get; set; }
        public double? RodDiameter { get; set; }
        public double? PipeDiameter { get; set; }
        public double? PipeThickness { get; set; }

        /// <summary>
        /// Missing diameters count as 0. The pipe's radius includes its wall thickness, so a pipe
        /// of diameter 4 with 0.5 walls gives 2.5. When everything is unset, the result is the
        /// 0.001 floor.
        /// </summary>
        public double MaxRadius()
        {
            double backRadius = (RodDiameter / 2) ?? 0;
            double drillRadius = (DrillBitDiameter / 2) ?? 0;
            double pullBackRadius = ((PipeDiameter / 2) ?? 0) + (PipeThickness ?? 0);
            double reamerRadius = (ReamerDiameter / 2) ?? 0;

            var max = new List<double> { backRadius, drillRadius, pullBackRadius, reamerRadius }.Max();
            return Math.Abs(max) < 0.001 ? 0.001 : max;
        }
    }
}
