/*
 * Supplies the machine, rod, drill bit, reamer and pipe type choices read from a JSON resource
 * embedded in the assembly. The constructor parses that resource once through the equipment
 * repository and keeps the resulting MachineOptions. The rod, drill bit and reamer lookups filter
 * those options by the ID lists on the given Machine.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.Repository;

namespace Galrinor.BoreAssist.Services
{
    public class DrillingEquipmentService
    {
        private IDrillingEquipmentRepository _equipmentRepository;
        private MachineOptions _options;

        /// <summary>
        /// When no repository is passed, a DrillingEquipmentRepository is created. The options load
        /// immediately, so a load failure surfaces from the constructor.
        /// </summary>
        public DrillingEquipmentService(IDrillingEquipmentRepository equipmentRepository = null)
        {
            if (equipmentRepository == null)
            {
                equipmentRepository = new DrillingEquipmentRepository();
            }

            _equipmentRepository = equipmentRepository;
            _options = LoadJson();
        }

        public ICollection<Machine> FindMachines()
        {
            return _options.Machines;
        }

        /// <summary>
        /// Keeps the rods whose IDs the machine lists, in the options' order, and moves the
        /// machine's default rod to the front. For example, rods A, B, C with default B come back
        /// as B, A, C.
        /// </summary>
        public ICollection<Rod> FindRods(Machine machine)
        {
            var rods = _options.Rods.Where(rod => machine.AvailableRodIds.Contains(rod.Id)).ToList();
            var defaultRod = rods.Find(rod => rod.Id == machine.DefaultRod);
            // When no rod matches the default, Find returns null, Remove returns false and the
            // filtered order is left as it is.
            if (rods.Remove(defaultRod))
            {
                rods.Insert(0, defaultRod);
            }

            return rods;
        }

        public ICollection<DrillBit> FindDrillBits(Machine machine)
        {
            // A new list is built on each call, with an extra entry named Other and Id 999
            // appended after the machine's bits; FindReamers does the same for reamers.
            var drillBits = _options.DrillBits.Where(bit => machine.AvailableDrillBitIds.Contains(bit.Id)).ToList();
            drillBits.Add(new DrillBit
            {
                Id = 999,
                Name = "Other"
            });

            return drillBits;
        }

        public ICollection<Reamer> FindReamers(Machine machine)
        {
            var reamers = _options.Reamers.Where(reamer => machine.AvailableReamerIds.Contains(reamer.Id)).ToList();
            reamers.Add(new Reamer
            {
                Id = 999,
                Name = "Other"
            });

            return reamers;
        }

        public ICollection<PipeType> GetPipeTypes()
        {
            return _options.PipeTypes;
        }

        /// <summary>
        /// The resource name must match the embedded asset. If it is not found, the stream is null
        /// and the StreamReader constructor throws.
        /// </summary>
        private MachineOptions LoadJson()
        {
            using (StreamReader r =
                new StreamReader(
                    Assembly.GetExecutingAssembly()
                        .GetManifestResourceStream("Galrinor.BoreAssist.Assets.DrillingEquipmentOptions.json")))
            {
                return _equipmentRepository.Load(r.ReadToEnd());
            }
        }
    }
}
