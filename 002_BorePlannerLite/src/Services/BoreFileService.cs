using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BorePlannerLite.Models;
using Galrinor.BoreAssist.AerialView.Interfaces;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.Repository.BorePlanRepository;
using Galrinor.BoreAssist.Services;

namespace BorePlannerLite.Services
{
    /// <summary>
    /// Reads and writes the bore plan files, one worksite per file, in the app's BorePlans folder.
    /// A plan keeps its file name (SelectedBore.Filename) once it has been saved.
    /// </summary>
    public class BoreFileService : IBoreFileService
    {
        private const string BoreFileExtension = ".boreplan";

        private readonly Worksite _worksite;
        private readonly IWorksiteRepository _worksiteRepository;

        public BoreFileService(Worksite worksite, IWorksiteRepository worksiteRepository)
        {
            _worksite = worksite;
            _worksiteRepository = worksiteRepository;
        }

        /// <summary>
        /// Folder of the saved plans.
        /// </summary>
        public static string BorePlansFolder => Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "BorePlans");

        /// <summary>
        /// Writes this service's worksite to its file.
        /// </summary>
        public void SaveBoreFile()
        {
            Write(_worksite);
        }

        /// <summary>
        /// Writes the worksite to its file and gives the file's path.
        /// </summary>
        public Task<string> WriteWorksiteToFile(Worksite worksite)
        {
            return Task.FromResult(Write(worksite));
        }

        /// <summary>
        /// The saved plans, by bore name.
        /// </summary>
        public List<BoreFileItem> GetBoreFileItems()
        {
            if (!Directory.Exists(BorePlansFolder))
            {
                return new List<BoreFileItem>();
            }

            return Directory.GetFiles(BorePlansFolder, "*" + BoreFileExtension)
                .Select(path => new BoreFileItem
                {
                    BoreFilePath = path,
                    BoreFileDisplayName = _worksiteRepository.Load(path).SelectedBore.Name
                })
                .OrderBy(item => item.BoreFileDisplayName, StringComparer.CurrentCultureIgnoreCase)
                .ToList();
        }

        public static void DeleteFile(string path)
        {
            File.Delete(path);
        }

        /// <summary>
        /// A built-in demo: a 60 m bore heading east from the default site over gently rising
        /// ground, one target at mid-length and a gas line crossing it.
        /// </summary>
        public static Worksite CannedWorksite()
        {
            var startLocation = BoreLocationDefaults.CalrivioFactory();
            var bore = new BorePath
            {
                Name = "Demo bore",
                Start = new TargetPoint { X = 0, Y = -0.5 },
                End = new TargetPoint { X = 60, Y = -0.5 },
                StartLocation = startLocation,
                EndLocation = new CoordinateService().GetLocationStraightEastFromLocation(startLocation, 60),
                Equipment = new DrillEquipment { MachineId = "1", RodId = "2", RodLength = 3.048, FirstRodLength = 2.1, RodDiameter = 0.0524, RodBendLimit = 22.86 }
            };
            bore.TopographyPoints.Add(new TopographyPoint(bore, 0, 0));
            bore.AddTopography(60, 1);
            bore.AddTarget(new TargetPoint { X = 30, Y = -2.5 }, PitchType.Unspecified);
            bore.StartElevation = 100;

            var worksite = new Worksite(new List<BorePath> { bore });
            worksite.Utilities.Add(new Utility
            {
                Label = "Gas",
                Type = UtilityType.Gas,
                Diameter = 0.1f,
                Clearance = 0.3f,
                Points = new List<UtilityDataPoint>
                {
                    new UtilityDataPoint(bore, new Point3D { X = 20, Y = -1.5, Z = -10 }),
                    new UtilityDataPoint(bore, new Point3D { X = 20, Y = -1.5, Z = 10 })
                }
            });
            return worksite;
        }

        private string Write(Worksite worksite)
        {
            var bore = worksite.SelectedBore;
            bore.Filename ??= Guid.NewGuid() + BoreFileExtension;
            Directory.CreateDirectory(BorePlansFolder);
            var path = Path.Combine(BorePlansFolder, bore.Filename);
            _worksiteRepository.Save(path, worksite);
            return path;
        }
    }
}
