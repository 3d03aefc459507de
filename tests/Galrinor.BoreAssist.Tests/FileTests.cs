/*
 * Round-trips worksites through two on-disk formats: the native worksite file and the exported
 * JSON design. It also imports a hand-built projects XML and reads an equipment catalogue, all in
 * an in-memory MockFileSystem, and checks the file rules that refuse bad input. Both round-trip
 * tests share AssertSameSite, so the two formats must carry back the same bore, ground, utilities,
 * obstacles and rod plan. Decimal handling is checked by running loads and saves under a
 * comma-decimal culture through German.
 */
using System;
using System.Globalization;
using System.IO.Abstractions.TestingHelpers;
using System.Linq;
using Galrinor.BoreAssist.Exceptions;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.Repository;
using Galrinor.BoreAssist.Repository.BorePlanRepository;
using Galrinor.BoreAssist.Serializers;
using Xunit;

namespace Galrinor.BoreAssist.Tests
{
    public class FileTests
    {
        /// <summary>
        /// Rounds to 9 places to hide float noise from recomputed coordinates. Adding 0.0 turns a
        /// negative zero into positive zero, so a value like -1e-12 formats as "0" rather than "-0"
        /// in the joined topography string.
        /// </summary>
        private static double R(double value) => Math.Round(value, 9) + 0.0;

        /// <summary>Runs under a culture whose decimal separator is a comma.</summary>
        private static T German<T>(Func<T> run)
        {
            // The old culture is kept so the finally block restores it even when run throws. That
            // way later tests on the same thread are not left reading and writing comma decimals.
            var culture = CultureInfo.CurrentCulture;
            // de-DE formats 1.5 as "1,5", so any file code that uses the current culture instead
            // of invariant dots fails here.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try { return run(); }
            finally { CultureInfo.CurrentCulture = culture; }
        }

        /// <summary>What both file formats must carry back for the planned site with ground raised to 102 m at 20 m.</summary>
        private static void AssertSameSite(Worksite site, Worksite loaded)
        {
            // Each topography point is formatted as X/Y/Elevation. For the raised point, X is 20,
            // Y is 2 (102 minus the start elevation of 100) and the elevation is 102.
            var copy = loaded.SelectedBore;
            Assert.Equal(("B1", 100.0, "0/0/100 20/2/102 30/0/100"), (copy.Name, copy.StartElevation,
                string.Join(" ", copy.TopographyPoints.Select(t => $"{R(t.RelativeBorePoint.X)}/{R(t.RelativeBorePoint.Y)}/{R(t.Elevation)}"))));
            // Start and end are 1 m down and the target is 1.5 m down, relative to the start
            // elevation. The start's pitch of -0.2 must survive as a value.
            Assert.Equal((-1.0, -0.2, -1.0, -1.5), (copy.Start.Y, copy.Start.Pitch.Value, copy.End.Y, copy.TargetPoints.Single().Y));
            // Compares the whole end location, so both formats must write the GPS end back
            // exactly.
            Assert.Equal(site.SelectedBore.EndLocation, copy.EndLocation);
            Assert.Equal((3.0, 60.0), (copy.Equipment.RodLength, copy.Equipment.RodBendLimit.Value));
            Assert.Equal(("gas", 2.5, "vault", 2.0), (loaded.Utilities.Single().Label, loaded.Utilities[0].Points[1].Depth, loaded.Obstacles.Single().Label, loaded.Obstacles[0].Depth));
            // The rod plan is recomputed from the loaded points, so Y values are compared at 6
            // places rather than exactly.
            Assert.Equal(site.SelectedBore.GetRodByRodPlan().Select(r => Math.Round(r.Y, 6)), copy.GetRodByRodPlan().Select(r => Math.Round(r.Y, 6)));
        }

        [Fact]
        public void SaveAndLoadWorksiteFile()
        {
            // The topography point at 20 m and the link are added after Build, so the saved file
            // must hold edits made to the model, not just the stock site.
            var site = PlannedSite.Build();
            site.SelectedBore.AddTopography(20, 102);
            // Linking the only target forward ties it to the end, giving the end a LinkPrevious
            // pitch code that the file has to store.
            site.SelectedBore.LinkTargetToNext(site.SelectedBore.TargetPoints[0]);
            // The repository is built over a fresh MockFileSystem, so saving and loading touch
            // only memory and "/site.boreplan" is the file's only content.
            var repository = new WorksiteRepository(new MockFileSystem());

            repository.Save("/site.boreplan", site);
            var loaded = repository.Load("/site.boreplan");

            AssertSameSite(site, loaded);
            // Link codes are written and read back.
            Assert.Equal((AzimuthType.LinkNext, PitchType.LinkPrevious), (loaded.SelectedBore.TargetPoints[0].AzimuthType, loaded.SelectedBore.End.PitchType));
        }

        [Fact]
        public void ExportAndLoadDesignFile()
        {
            var site = PlannedSite.Build();
            site.SelectedBore.AddTopography(20, 102);
            var files = new MockFileSystem();

            // A separate repository instance loads the file, so nothing but the file text on the
            // shared MockFileSystem carries the data across.
            new BorePathRepository(files).Save("/design.json", site);
            var loaded = new BorePathRepository(files).LoadToWorksite("/design.json");

            AssertSameSite(site, loaded);
            // Export fills the ids and title it can make up.
            Assert.Equal(("B1 - OnRig", "design.json", 36), (loaded.ProjectTitle, loaded.SelectedBore.Filename, site.SelectedBore.Id.Length));
            Assert.Equal((site.SelectedBore.Id, site.SelectedBore.BoreLineId), (loaded.SelectedBore.Id, loaded.SelectedBore.BoreLineId));
            // WKT lists x before y, so the centre line opens with longitude -105 then latitude 40,
            // with no space after LINESTRING and no comma decimals.
            Assert.Contains("\"CenterLineWkt\":\"LINESTRING(-105 40,", files.File.ReadAllText("/design.json"));
        }

        // <tag><k1>v1</k1>...</tag>; an empty key nests its value as is.
        private static string X(string tag, params string[] kv) => $"<{tag}>" + string.Concat(Enumerable.Range(0, kv.Length / 2)
            .Select(i => kv[2 * i] == "" ? kv[2 * i + 1] : $"<{kv[2 * i]}>{kv[2 * i + 1]}</{kv[2 * i]}>")) + $"</{tag}>";

        /// <summary>
        /// Builds one target row at latitude 40 from its centre-line distance, depth, pitch and
        /// longitude. The Azimuth element is left empty, and the point is nested after it. An empty
        /// pitch string, as in the 15 m target, is read as PitchType.Unspecified.
        /// </summary>
        private static string Target(string x, string depth, string pitch, string lon) => X("BorePlanTargetDataPoints", "centerLineDistanceMeters", x,
            "DepthMeters", depth, "orthoLR", "L", "orthoDistanceMeters", "0", "Pitch", pitch, "Azimuth", "", "", X("Point", "x", lon, "y", "40"));

        /// <summary>
        /// Builds one user-defined ground row from a centre-line distance and an elevation.
        /// </summary>
        private static string Ground(string x, string elevation) => X("TopographyDataPoints", "centerLineDistanceMeters", x, "ElevationMeters", elevation);

        /// <summary>
        /// Builds one utility crossing point 2 m deep at the fixed longitude and the given
        /// latitude. The gas main uses two such points, one either side of latitude 40.
        /// </summary>
        private static string Crossing(string lat) => X("UtilityDataPoints", "DepthMeters", "2", "", X("Point", "x", "-104.9999", "y", lat));

        [Fact]
        public void ImportProjectsXml()
        {
            // Three items: the bore (first, middle and last targets, equipment, four ground rows),
            // a gas utility with two crossings, and a rectangle obstacle given as a polygon.
            var xml = X("Projects",
                "", X("UtilityItemBase", "Text", "Bore", "", Target("0", "1", "-0.2", "-105") + Target("15", "3", "", "-105") + Target("30", "1", "0.2", "-104.99965"),
                    "", X("Equipment", "machineId", "1", "firstRodLengthMeters", "2.1", "rodLengthMeters", "3", "rodId", "2", "rodDiameterMeters", "0.05",
                        "rodBendLimitMeters", "30", "pipeTypeId", "1", "pipeDiameterMeters", "0.1", "pipeThicknessMeters", "0.01", "pipeBendLimitMeters", "25",
                        "drillBitToolingId", "1", "reamerToolingId", "1"),
                    "", X("TopographyOption", "CurrentSelection", "UserDefined", "", X("UserDefined", "", Ground("0", "100") + Ground("10", "100") + Ground("20", "102") + Ground("30", "100")))),
                "", X("UtilityItemBase", "Text", "Gas main", "ClearanceMeters", "0.3", "DiameterMeters", "0.1", "StyleId", "Gas", "", Crossing("40.0001") + Crossing("39.9999")),
                "", X("UtilityItemBase", "Text", "Vault", "BorePlanObstacleType", "Rectangle", "FeatureWkt", "POLYGON((-104.9998 40,-104.9997 40,-104.9997 40.0001,-104.9998 40.0001))",
                    "DepthMeters", "1", "HeightMeters", "1", "WidthMeters", "2", "LengthMeters", "3"));

            var site = new WorksiteSerializer().DeserializeXml(xml);
            var bore = site.SelectedBore;

            // Start and end locations come from the first and last target rows' points.
            Assert.Equal((40.0, -105.0, -104.99965), (bore.StartLocation.Latitude, bore.StartLocation.Longitude, bore.EndLocation.Longitude));
            // Every ground row is kept, the second too: the ground bends at 10 m.
            Assert.Equal((100.0, 100.0, 102.0, 2.0), (bore.StartElevation, bore.GetElevationAtCenterLineDistance(10), bore.GetElevationAtCenterLineDistance(20), bore.GetTopographyHeight(20)));
            // Y is ground minus depth: 1 m under ground 0 at the ends, 3 m under 1 at 15 m.
            Assert.Equal((0.0, -1.0, -0.2, 30.0, -1.0), (bore.Start.X, bore.Start.Y, bore.Start.Pitch.Value, bore.End.X, R(bore.End.Y)));
            // Only the middle row becomes a TargetPoint, because the first and last become Start
            // and End. Its Y is ground 1 (101 interpolated between 10 m and 20 m, minus 100) minus
            // depth 3, so -2.
            Assert.Equal((15.0, -2.0, PitchType.Unspecified), (bore.TargetPoints.Single().X, bore.TargetPoints[0].Y, bore.TargetPoints[0].PitchType));
            Assert.Equal((2.1, 3.0, 30.0, 25.0), (bore.Equipment.FirstRodLength, bore.Equipment.RodLength, bore.Equipment.RodBendLimit.Value, bore.Equipment.PipeBendLimit.Value));
            var gas = site.Utilities.Single();
            // StyleId "Gas" maps to UtilityType.Gas, and each crossing keeps its own 2 m depth and
            // latitude.
            Assert.Equal(("Gas main", UtilityType.Gas, 2, 2.0, 40.0001), (gas.Label, gas.Type, gas.Points.Count, gas.Points[0].Depth, gas.Points[0].Location.Latitude));
            var vault = site.Obstacles.Single();
            // The obstacle's location is the polygon's middle. Latitude is (40 + 40.0001) / 2 =
            // 40.00005 and longitude is (-104.9998 + -104.9997) / 2 = -104.99975. Length comes
            // from LengthMeters.
            Assert.Equal((ObstacleType.Rectangle, "Vault", 40.00005, -104.99975, 3.0, 1.0), (vault.Type, vault.Label, R(vault.Location.Latitude), R(vault.Location.Longitude), vault.Length, vault.Depth));
        }

        /// <summary>
        /// Kept as a separate constant so it can be cut out of the design, leaving only one target.
        /// </summary>
        private const string EndTarget = ",{'X':'40','Y':'0','Z':'0','PT':'SP','PN':'0.2'}";
        /// <summary>
        /// Single-quoted JSON with a null centre line, a non-numeric start elevation and one
        /// pothole at 20 m whose water crossing sits at Y -1.5.
        /// </summary>
        private const string DesignWithoutCenterLine = "{'TargetBorePlan':{'BoreLineName':'P','CenterLineWkt':null,'TopographyDataPoints':[{'X':'0','Y':'0'},{'X':'40','Y':'1'}]," +
            "'TargetDataPoints':[{'X':'0','Y':'-1','Z':'0','PT':'SP','PN':'-0.2'}" + EndTarget + "],'StartElevation':'n/a'," +
            "'Potholes':[{'Label':'PH1','X':'20','Intersections':[{'UtilityTypeId':'drawtype_water','Diameter':'0.2','Clearance':'0.5','Y':'-1.5'}]}]}}";

        [Fact]
        public void DesignFileRules()
        {
            var files = new MockFileSystem();
            files.AddFile("/p.json", new MockFileData(DesignWithoutCenterLine));
            // Dropping EndTarget leaves a single target, which is the case that must throw below.
            files.AddFile("/one.json", new MockFileData(DesignWithoutCenterLine.Replace(EndTarget, "")));
            var repository = new BorePathRepository(files);

            // Without a centre line the bore runs due east from the default site; a bad start
            // elevation reads as 0; a pothole crossing becomes a utility across the bore.
            var site = repository.LoadToWorksite("/p.json");
            var bore = site.SelectedBore;
            var home = BoreLocationDefaults.CalrivioFactory();
            Assert.Equal((home.Latitude, home.Longitude), (bore.StartLocation.Latitude, bore.StartLocation.Longitude));
            // The 40 m distance equals the last target's X, and a bearing of 90 degrees means due
            // east.
            Assert.Equal((40.0, 90.0), (Math.Round(PlannedSite.Coords.GetDistanceBetweenPoints(bore.StartLocation, bore.EndLocation), 6),
                Math.Round(PlannedSite.Coords.GetBearingBetweenPoints(bore.StartLocation, bore.EndLocation), 6)));
            // The design has no equipment section, so Equipment stays null. The start's "SP" code
            // reads as PitchType.Specified.
            Assert.Equal((0.0, PitchType.Specified, (DrillEquipment)null), (bore.StartElevation, bore.Start.PitchType, bore.Equipment));
            var water = site.Utilities.Single();
            // Depth is ground minus Y. Ground at 20 m is 0.5 (halfway from 0 to 1 over 40 m), and
            // 0.5 minus -1.5 gives 2.
            Assert.Equal(("PH1", UtilityType.Water, 2.0), (water.Label, water.Type, water.Points[0].Depth));
            // The crossing becomes two points, 50 m either side of the bore at the pothole's
            // distance and height.
            Assert.Equal(new[] { (20.0, -1.5, -50.0), (20, -1.5, 50) }, water.Points.Select(p => p.PointOn(bore)).Select(p => (p.X, R(p.Y), p.Z)));

            // Centre lines are WKT with dot decimals, spaced or not, whatever the culture.
            files.AddFile("/wkt.json", new MockFileData(DesignWithoutCenterLine.Replace("'CenterLineWkt':null", "'CenterLineWkt':'LINESTRING (-105 40, -104.9995 40)'")));
            // The centre line here has spaces after LINESTRING and after the comma, and is parsed
            // under de-DE.
            var spaced = German(() => repository.LoadToWorksite("/wkt.json")).SelectedBore;
            Assert.Equal((-105.0, 40.0, -104.9995), (spaced.StartLocation.Longitude, spaced.StartLocation.Latitude, spaced.EndLocation.Longitude));
            // Returns 0 only because German takes a Func<T>.
            German(() => { repository.Save("/de.json", site); return 0; });
            // Saving and loading both run under de-DE, so an equal end location shows the written
            // numbers do not follow the culture.
            Assert.Equal(bore.EndLocation, German(() => repository.LoadToWorksite("/de.json")).SelectedBore.EndLocation);

            // A bore needs a start and an end.
            Assert.Throws<InvalidBoreFileException>(() => repository.LoadToWorksite("/one.json"));

            // Export refuses what it cannot make up, lists it, and writes nothing.
            bore.Name = null;
            // With both fields missing, the message names each one, in the order given.
            bore.EndLocation = null;
            Assert.Equal("BoreLineName, BoreLocation required", Assert.Throws<ArgumentException>(() => repository.Save("/bad.json", site)).Message);
            // Validation happens before writing, so a refused export leaves no partial file
            // behind.
            Assert.False(files.File.Exists("/bad.json"));
        }

        [Fact]
        public void EquipmentCatalogFile()
        {
            // A machine may list no rods, and no bits or reamers as one empty id; decimals are dots whatever the culture.
            var options = German(() => new DrillingEquipmentRepository().Load("{'Machines':[{'Id':'1','Name':'M','AvailableRodIds':[],'AvailableDrillBitIds':[''],'AvailableReamerIds':['']}]," +
                "'Rods':[{'Id':'1','Name':'R','Diameter':'0.0524','Length':'3.048','BendRadius':'22.86','WallThinkness':'0.0064','Upset':'0.0635','Enabled':'true'}]," +
                "'DrillBits':[{'Id':'1','Name':'B','Brand':'G','Diameter':'4.5','Length':'12','Enabled':'true'}]}"));
            var machine = options.Machines.Single();
            // An empty rod list and a drill-bit or reamer list holding one empty id all load as
            // zero ids.
            Assert.Equal((0, 0, 0), (machine.AvailableRodIds.Count, machine.AvailableDrillBitIds.Count, machine.AvailableReamerIds.Count));
            // The rod length 3.048 is kept as written, while the bit diameter 4.5 is read back
            // scaled to 0.1143.
            Assert.Equal((3.048, 0.1143), (options.Rods.Single().Length, R(options.DrillBits.Single().Diameter.Value)));
        }

        [Fact]
        public void WorksiteFileRules()
        {
            var files = new MockFileSystem();
            var repository = new WorksiteRepository(files);
            // The saved text is then edited directly, so the file rules are tested on otherwise
            // valid content.
            var site = PlannedSite.Build(false);
            repository.Save("/w.boreplan", site);

            // A profile without a point at the start distance is refused.
            files.File.WriteAllText("/w.boreplan", files.File.ReadAllText("/w.boreplan").Replace("\"Topography\":[{\"X\":\"0\"", "\"Topography\":[{\"X\":\"5\""));
            // Any exception type is accepted, and the check is made on its type name.
            Assert.Equal("InvalidTopographyException", Assert.ThrowsAny<Exception>(() => repository.Load("/w.boreplan")).GetType().Name);

            // An obstacle read without a location is written back without one.
            site.Obstacles.Add(new CircleObstacle((Location)null) { Label = "pit", Width = 1 });
            repository.Save("/o.boreplan", site);
            // The round trip must keep a null location rather than invent one.
            Assert.Null(repository.Load("/o.boreplan").Obstacles.Single().Location);

            // A bore without a location cannot be written.
            site.SelectedBore.StartLocation = null;
            // ArgumentException is expected from Save here.
            Assert.Throws<ArgumentException>(() => repository.Save("/none.boreplan", site));
        }
    }
}
