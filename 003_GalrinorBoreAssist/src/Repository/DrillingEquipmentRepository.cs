/*
 * Turns a JSON string into MachineOptions. Newtonsoft.Json first deserializes it into
 * MachineOptionsDto, whose fields arrive as strings, and each DTO list is then converted into a
 * model list. A missing DTO list becomes an empty list instead of null. Ids, flags and rod
 * measurements are parsed strictly, so a malformed value throws. Drill bit and reamer sizes are
 * parsed leniently: text that is not a number becomes null, and numbers are passed through
 * UnitConversionMath.ConvertImperialPartToMetricDecimal.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Galrinor.BoreAssist.Calc;
using Galrinor.BoreAssist.Dtos;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.Repository
{
    public class DrillingEquipmentRepository : IDrillingEquipmentRepository
    {
        public MachineOptions Load(string json)
        {
            var machineOptions = new MachineOptions();
            var machineOptionsDto = JsonConvert.DeserializeObject<MachineOptionsDto>(json);

            machineOptions.Machines = GetMachines(machineOptionsDto);
            machineOptions.Rods = GetRods(machineOptionsDto);
            machineOptions.DrillBits = GetDrillBits(machineOptionsDto);
            machineOptions.Reamers = GetReamers(machineOptionsDto);
            machineOptions.PipeTypes = GetPipeTypes(machineOptionsDto);
            machineOptions.PipeDiameters = GetPipeDiameters(machineOptionsDto);

            return machineOptions;
        }

        private List<PipeDiameter> GetPipeDiameters(MachineOptionsDto machineOptionsDto)
        {
            // The null-conditional Select together with the ?? fallback gives an empty list when
            // the JSON has no such array.
            return machineOptionsDto.PipeDiameter?.Select(diameter => new PipeDiameter
            {
                Id = int.Parse(diameter.Id),
                Name = diameter.Name,
            }).ToList() ?? new List<PipeDiameter>();
        }

        private List<PipeType> GetPipeTypes(MachineOptionsDto machineOptionsDto)
        {
            return machineOptionsDto.PipeType?.Select(type => new PipeType
            {
                Id = int.Parse(type.Id),
                Name = type.Name,
            }).ToList() ?? new List<PipeType>();
        }

        private List<Reamer> GetReamers(MachineOptionsDto machineOptionsDto)
        {
            return machineOptionsDto.Reamers?.Select(reamer => new Reamer
            {
                Id = int.Parse(reamer.Id),
                Name = reamer.Name,
                ReamerType = reamer.Reamer,
                Diameter = ParseStringToDouble(reamer.Diameter) == null ? null : UnitConversionMath.ConvertImperialPartToMetricDecimal(ParseStringToDouble(reamer.Diameter).Value),
                FrontConnection = reamer.Frontconnection,
                RearConnection = reamer.RearConnection,
                Enabled = bool.Parse(reamer.Enabled),
            }).ToList() ?? new List<Reamer>();
        }

        private List<DrillBit> GetDrillBits(MachineOptionsDto machineOptionsDto)
        {
            return machineOptionsDto.DrillBits?.Select(bit => new DrillBit
            {
                Id = int.Parse(bit.Id),
                Name = bit.Name,
                Brand = bit.Brand,
                Diameter = ParseStringToDouble(bit.Diameter) == null ? null : UnitConversionMath.ConvertImperialPartToMetricDecimal(ParseStringToDouble(bit.Diameter).Value),
                Length = ParseStringToDouble(bit.Length) == null ? null : UnitConversionMath.ConvertImperialPartToMetricDecimal(ParseStringToDouble(bit.Length).Value),
                Enabled = bool.Parse(bit.Enabled),
            }).ToList() ?? new List<DrillBit>();
        }

        private List<Rod> GetRods(MachineOptionsDto machineOptionsDto)
        {
            return machineOptionsDto.Rods?.Select(rod => new Rod
            {
                Id = int.Parse(rod.Id),
                Name = rod.Name,
                Diameter = double.Parse(rod.Diameter, CultureInfo.InvariantCulture),
                Length = double.Parse(rod.Length, CultureInfo.InvariantCulture),
                BendRadius = double.Parse(rod.BendRadius, CultureInfo.InvariantCulture),
                WallThickness = double.Parse(rod.WallThinkness, CultureInfo.InvariantCulture),
                Upset = double.Parse(rod.Upset, CultureInfo.InvariantCulture),
                Enabled = bool.Parse(rod.Enabled),
            }).ToList() ?? new List<Rod>();
        }

        private List<Machine> GetMachines(MachineOptionsDto machineOptionsDto)
        {
            return machineOptionsDto.Machines?.Select(machine => new Machine
            {
                Id = int.Parse(machine.Id),
                Name = machine.Name,
                DefaultRod = int.TryParse(machine.DefaultRod, out var id) ? id : -1,
                AvailableRodIds = machine.AvailableRodIds.FirstOrDefault() != "" ? machine.AvailableRodIds.Select(ParseStringToInt).ToList() : new List<int?>(),
                AvailableDrillBitIds = machine.AvailableDrillBitIds.FirstOrDefault() != "" ? machine.AvailableDrillBitIds.Select(int.Parse).ToList() : new List<int>(),
                AvailableReamerIds = machine.AvailableReamerIds.FirstOrDefault() != "" ? machine.AvailableReamerIds.Select(int.Parse).ToList() : new List<int>(),
            }).ToList() ?? new List<Machine>();
        }

        /// <summary>
        /// Parses with the current culture.
        /// </summary>
        private static int? ParseStringToInt(string id)
        {
            // Returns null instead of throwing, so "abc" or "" gives null.
            return int.TryParse(id, out var i) ? i : (int?)null;
        }

        private static double? ParseStringToDouble(string value)
        {
            // Leading and trailing spaces, a sign, an exponent and thousands separators are all
            // accepted, so "1,250.5" gives 1250.5. Null or empty text gives null.
            return double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var number) ? number : (double?)null;
        }
    }
}
