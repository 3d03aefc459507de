/*
 * Drives the app through a scripted session and checks what the screens show, the view models
 * behind them and what gets written to disk. Each step string such as "tap", "type", "pick",
 * "row", "back" or "answer" goes to Session.Do, which returns the screen text. The view model is
 * read from the current page's BindingContext. Saved results are read back through
 * RigSettingsService and WorksiteRepository. The static screen, Application.Current, environment
 * variables and the data folder are shared across steps, so each test runs its steps in order.
 * NewSetup skips the screens: it builds a BoreSetupViewModel directly over a fresh data folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BorePlannerLite.Host;
using BorePlannerLite.Services;
using BorePlannerLite.ViewModels;
using BorePlannerLite.ViewModels.Validation;
using BorePlannerLite.Views;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.Repository.BorePlanRepository;
using Galrinor.BoreAssist.Services;
using Xamarin.Forms;
using Xunit;
using Location = Galrinor.BoreAssist.Models.Location;
using StandInSettings = Xamarin.Essentials.StandInSettings;
using static Galrinor.BoreAssist.Models.RigConfigurationEnums;

namespace BorePlannerLite.Tests
{
    public class SetupTests
    {
        [Fact]
        public void MachineSetupIsSavedAndReadBackByTheNextVisitAndTheBoreSetup()
        {
            // Home starts a session already on the home page, as StartTests checks.
            var session = AppSession.Home();
            // The first rod length is typed while distances are still imperial, then metric is
            // chosen: 10 ft × 0.3048 = 3.048, shown to two places as "3.05".
            Do(session, "tap RIG SETUP AND SETTINGS", "type FirstRodLength 10", "tap AnglePercentOption", "tap DistanceMetricOption");
            Assert.Equal("3.05", ((RigSetupViewModel)Screen.CurrentPage().BindingContext).FirstRodLength);
            // 2.5 is typed after the switch to metric, so it is taken as metres and saved as
            // typed.
            Do(session, "pick MachineSelector Midsize 40x55", "type FirstRodLength 2.5", "tap SAVE");
            Assert.IsType<MainPage>(Screen.CurrentPage());
            var config = new RigSettingsService().GetRigConfiguration();
            // The ids 2 and 3 are what the machine picked at step 31 stores. The length stays 2.5
            // because it was already in metres.
            Assert.Equal((DistanceUnitType.Metric, AngleUnitType.Percent, (int?)2, (int?)3, (double?)2.5),
                (config.DistanceUnitType, config.AngleUnitType, config.MachineId, config.RodId, config.FirstRodLength));

            // On the second visit the saved machine shows as selected in angle brackets. The
            // metric option, already chosen, is rendered disabled.
            var screen = session.Do("tap RIG SETUP AND SETTINGS");
            Assert.Contains("<Midsize 40x55>", screen);
            Assert.Contains("(DistanceMetricOption) (disabled)", screen);
            Assert.Equal("2.5", ((RigSetupViewModel)Screen.CurrentPage().BindingContext).FirstRodLength);
            Do(session, "tap NavigationBarButton", "tap CREATE A NEW BORE PLAN");
            var setup = Setup();
            // The new bore setup takes its unit labels, first rod length and machine from the
            // saved rig configuration, not from its own defaults.
            Assert.Equal(("m", "cm", "%", "2.5", "Midsize 40x55"), (setup.WholeUnitsLabel, setup.PartUnitsLabel, setup.AngleUnitsLabel, setup.FirstRodLength, setup.SelectedMachine.Name));
        }

        [Fact]
        public void SwitchingDistanceUnitsBackAndForthShowsAndSavesTheTypedFirstRodLength()
        {
            var session = AppSession.Home();
            // 7 ft × 0.3048 = 2.1336, displayed rounded as "2.13".
            Do(session, "tap RIG SETUP AND SETTINGS", "type FirstRodLength 7", "tap DistanceMetricOption");
            var rig = (RigSetupViewModel)Screen.CurrentPage().BindingContext;
            Assert.Equal("2.13", rig.FirstRodLength);
            Do(session, "tap DistanceImperialOption");
            // Switching back shows the typed "7" again. Converting the rounded 2.13 back would
            // give 6.99, so the typed value is what is kept.
            Assert.Equal("7", rig.FirstRodLength);
            Do(session, "tap DistanceMetricOption", "tap SAVE");
            // The full 2.1336 m is saved, not the two-place display value, so the check runs to
            // nine places.
            Assert.Equal(2.1336, new RigSettingsService().GetRigConfiguration().FirstRodLength.Value, 9);
        }

        [Fact]
        public void NewPlanStartsAtTheDevicePositionStaysWhileInvalidAndSaveWritesItAndOpensTheAerialView()
        {
            // The location variable is set before the page opens so the new plan can read a device
            // position. It is cleared at once afterwards so later sessions start without one.
            Environment.SetEnvironmentVariable(StandInSettings.LocationVariable, "44.9778,-93.265");
            var session = AppSession.Home();
            session.Do("tap CREATE A NEW BORE PLAN");
            Environment.SetEnvironmentVariable(StandInSettings.LocationVariable, null);
            var setup = Setup();
            Assert.Equal((44.9778, -93.265), (setup.StartLatitude, setup.StartLongitude));
            Do(session, "type CenterLineDistance 200", "type EntryAngle -15", "type StartDepthWhole 4", "type EndDepthWhole 3", "type FirstRodLength 7", "pick PipeType PVC");
            // Typing a centre line distance with a known start fills in the end coordinates.
            Assert.NotNull(setup.EndLongitude);

            // Saving without a bore name keeps the setup page open and shows the error text.
            var screen = session.Do("tap SAVE");
            Assert.IsType<BoreSetup>(Screen.CurrentPage());
            Assert.Contains("Information is either missing or invalid", screen);
            // A refused save must not even create the plans folder.
            Assert.False(setup.BoreNameIsValid || Directory.Exists(BoreFileService.BorePlansFolder));
            Assert.Contains("Elm Street crossing", Do(session, "type BoreName Elm Street crossing", "tap SAVE"));
            Assert.IsType<AerialBorePathView>(Screen.CurrentPage());
            // Single fails unless exactly one plan file was written.
            var bore = new WorksiteRepository().Load(Assert.Single(Directory.GetFiles(BoreFileService.BorePlansFolder))).SelectedBore;
            Assert.Equal(("Elm Street crossing", 44.9778, "2"), (bore.Name, bore.StartLocation.Latitude, bore.Equipment.PipeTypeId));
        }

        [Fact]
        public void EditingTheSetupFromThePlanMenuUpdatesTheFileAndReturnsToTheAerialView()
        {
            var session = AppSession.Home();
            // Seed writes a copy of the demo plan renamed "Demo bore" and returns its path.
            var file = Seed("Demo bore");
            // Opens the seeded plan, then the navigation bar menu, whose first entry opens the
            // setup for editing.
            Do(session, "tap MANAGE EXISTING PLANS", "row LoadBoreButtonList 0", "tap NavigationBarButton", "row #1 0");
            var setup = Setup();
            // The demo's centre line is shown in feet: 196.85 ft × 0.3048 ≈ 60 m.
            Assert.Equal(("Demo bore", "196.85"), (setup.BoreName, setup.CenterLineDistance));
            // 80 ft × 0.3048 = 24.384 m, which becomes the saved centre line.
            Do(session, "type BoreName Demo bore shortened", "type CenterLineDistance 80", "tap SAVE");
            Assert.IsType<AerialBorePathView>(Screen.CurrentPage());
            // The stack count pins how many pages are left after the edit returns to the aerial
            // view.
            Assert.Equal(3, Application.Current.MainPage.Navigation.NavigationStack.Count);
            var bore = new WorksiteRepository().Load(file).SelectedBore;
            Assert.Equal(("Demo bore shortened", 24.384), (bore.Name, Math.Round(bore.CenterLineDistance, 3)));
            Assert.Empty(bore.TargetPoints); // the target at 30 m lies beyond the new end
        }

        [Fact]
        public void ChoosingASavedPlanOpensItsAerialViewAndTheCannedNameOpensTheDemo()
        {
            var session = AppSession.Home();
            // Two copies of the demo are seeded; one carries the name "cannedall".
            Seed("Oak Ave gas", "cannedall");
            var list = session.Do("tap MANAGE EXISTING PLANS");
            Assert.Contains("row 0: cannedall", list);
            Assert.Contains("row 1: Oak Ave gas", list);
            Assert.Contains("Oak Ave gas", session.Do("row LoadBoreButtonList 1"));
            Assert.IsType<AerialBorePathView>(Screen.CurrentPage());
            // Going back and opening "cannedall" shows "Demo bore". That name opens the built-in
            // demo, not the renamed copy in the file.
            Assert.Contains("Demo bore", Do(session, "back", "row LoadBoreButtonList 0"));
        }

        [Fact]
        public void DeletingASavedPlanAsksAndOnlyYesRemovesTheFileAndRefreshesTheList()
        {
            var session = AppSession.Home();
            var file = Seed("Oak Ave gas");
            // The delete button asks first, on its own page.
            Do(session, "tap MANAGE EXISTING PLANS", "tap DeleteBoreFileButton");
            Assert.IsType<DeleteBorePage>(Screen.CurrentPage());
            // NO returns to the list with the row still there, and the file stays on disk.
            Assert.Contains("row 0: Oak Ave gas", session.Do("tap NO"));
            Assert.True(File.Exists(file));

            // YES deletes the file and returns to a refreshed list.
            var screen = Do(session, "tap DeleteBoreFileButton", "tap YES");
            Assert.IsType<ManageBoreFilePage>(Screen.CurrentPage());
            Assert.False(File.Exists(file));
            Assert.DoesNotContain("Oak Ave gas", screen);
        }

        [Fact]
        public void CoordinatesAndCentreLineDistanceRecomputeEachOtherOnLeavingAField()
        {
            var session = AppSession.Home();
            session.Do("tap CREATE A NEW BORE PLAN");
            var setup = Setup();
            // No location variable is set in this test, so the start is empty.
            Assert.Null(setup.StartLatitude); // no device position: the start is left to the user
            // 100 ft is 30.48 m. With only the end known, the start is placed due west of it at
            // that distance.
            Do(session, "type EndLatitude 44.98", "type EndLongitude -93.269", "type CenterLineDistance 100");
            Assert.Equal(44.98, setup.StartLatitude.Value, 6); // only the end: the start goes due west
            Assert.True(setup.StartLongitude < -93.269);
            Assert.Equal(30.48, Apart(setup), 2);

            // Editing a coordinate recomputes the distance, shown in feet and rounded to two
            // places.
            session.Do("type StartLongitude -93.27");
            Assert.Equal(Math.Round(Apart(setup) / 0.3048, 2).ToString(), setup.CenterLineDistance);
            // The bearing is recorded so the next step can check that it is kept.
            var bearing = Apart(setup, true);
            // The start stays put and the end moves out to 200 ft, which is 60.96 m.
            session.Do("type CenterLineDistance 200"); // both ends: the exit moves along the bearing
            Assert.Equal(-93.27, setup.StartLongitude);
            Assert.Equal(60.96, Apart(setup), 2);
            Assert.Equal(bearing, Apart(setup, true), 3);
        }

        [Fact]
        public void CentreLineDistanceInFeetIsLimitedInMetres()
        {
            Do(AppSession.Home(), "tap CREATE A NEW BORE PLAN", "type StartLatitude 44.9778", "type StartLongitude -93.265", "type CenterLineDistance 2500");
            var setup = Setup();
            // 2500 ft × 0.3048 = 762 m. Read as metres, 2500 would have broken the limit.
            Assert.Equal(762, Apart(setup), 1); // 2500 ft, under the 2000 m limit
        }

        /// <summary>
        /// Each row spoils one field of an otherwise valid setup and names the flag that must turn
        /// false. A null flag means the setup must still validate. "6562" ft is 2000.1 m, just over
        /// the limit, while "0" is too short.
        /// </summary>
        [Theory]
        [InlineData("BoreName", " ", "BoreNameIsValid")]
        [InlineData("StartLatitude", 90.5, "StartLatitudeValid")]
        [InlineData("CenterLineDistance", "6562", "CenterLineDistanceIsValid")]
        [InlineData("CenterLineDistance", "0", "CenterLineDistanceIsValid")]
        [InlineData("StartDepthWhole", "1.5", "StartDepthValid")]
        [InlineData("EndDepthWhole", "", "EndDepthValid")]
        [InlineData("PipeThickness", "-0.1", "PipeThicknessValid")]
        [InlineData("FirstRodLength", "0", "FirstRodLengthValid")]
        [InlineData("StartElevation", "-3", null)]
        [InlineData("EntryAngle", "-12.5", null)]
        [InlineData("PipeDiameter", "", null)]
        public void TheValidatorRequiresNameEndsDistanceDepthsAndRodLengthsWithinTheirRanges(string field, object value, string flag)
        {
            // A baseline that passes: named, both ends set, 100 units of distance, depths of 4 and
            // a first rod of 7.
            var setup = NewSetup(new RigConfiguration());
            (setup.BoreName, setup.StartLatitude, setup.StartLongitude, setup.EndLatitude, setup.EndLongitude) = ("Test", 45, -93, 45, -92.999);
            (setup.CenterLineDistance, setup.StartDepthWhole, setup.EndDepthWhole, setup.FirstRodLength) = ("100", "4", "4", "7");
            // Reflection sets the field named by the row. A double such as 90.5 goes into a
            // latitude property and strings into text fields.
            typeof(BoreSetupViewModel).GetProperty(field).SetValue(setup, value);
            var result = new BoreSetupViewModelValidator(new RigSettingsService()).ValidateRequiredFields(setup);
            Assert.Equal(flag == null, result.IsValid);
            if (flag != null)
                Assert.False((bool)typeof(BoreSetupValidationResults).GetProperty(flag).GetValue(result));
        }

        /// <summary>
        /// Expected values are the typed inputs in metres and radians. Imperial: 200 ft = 60.96 m;
        /// 4 ft 6 in = 1.3716 m, stored as a negative Y; −12 ft = −3.6576 m; −20° = −0.34907 rad;
        /// 6.25 in = 0.15875 m. Metric with percent: 4 m 6 cm = 4.06 m; −20 % gives atan(−0.2) =
        /// −0.1974 rad; 6.25 cm = 0.0625 m.
        /// </summary>
        [Theory]
        [InlineData(DistanceUnitType.Imperial, AngleUnitType.Degrees, 60.96, -1.3716, -3.6576, -0.34907, 0.15875)]
        [InlineData(DistanceUnitType.Metric, AngleUnitType.Percent, 200, -4.06, -12, -0.1974, 0.0625)]
        public async Task EnteredValuesAreSavedInMetresAndRadiansAndReadBackInTheRigUnits(DistanceUnitType distance, AngleUnitType angle,
            double centreLine, double startY, double elevation, double entryPitch, double bitDiameter)
        {
            var config = new RigConfiguration { DistanceUnitType = distance, AngleUnitType = angle };
            var setup = NewSetup(config);
            (setup.BoreName, setup.StartLatitude, setup.StartLongitude) = ("Pine Rd", 44.98, -93.27);
            // The assignment expression passes "200" to RecalculateCoordinates, so the end is
            // placed from the start before saving.
            setup.RecalculateCoordinates(setup.CenterLineDistance = "200");
            (setup.StartDepthWhole, setup.StartDepthPart, setup.EndDepthWhole, setup.StartElevation, setup.EntryAngle, setup.FirstRodLength) = ("4", "6", "3", "-12", "-20", "7");
            setup.SelectedDrillBit = setup.DrillBits.Single(bit => bit.Id == 999);
            setup.DrillBitDiameter = "6.25";
            // SaveBoreFile returns the worksite it wrote; its file name is used to load the file
            // back.
            var saved = await setup.SaveBoreFile();

            var bore = new WorksiteRepository().Load(Path.Combine(BoreFileService.BorePlansFolder, saved.SelectedBore.Filename)).SelectedBore;
            Assert.Equal((centreLine, startY, elevation, entryPitch, bitDiameter), (Math.Round(bore.CenterLineDistance, 5), Math.Round(bore.Start.Y, 5),
                Math.Round(bore.StartElevation, 5), Math.Round(bore.EntryAngle.Value, 5), Math.Round(bore.Equipment.DrillBitDiameter.Value, 5)));
            // A second view model over the loaded bore, with the same rig units, must convert
            // everything back to the typed text.
            var again = NewSetup(config, new Worksite(new List<BorePath> { bore }));
            // The entry angle is compared as a number rather than as text.
            Assert.Equal(("200", "4", "6", "-12", -20.0, "6.25"), (again.CenterLineDistance, again.StartDepthWhole, again.StartDepthPart, again.StartElevation, double.Parse(again.EntryAngle), again.DrillBitDiameter));
        }

        /// <summary>
        /// ToArray runs every step in order before Last is taken. Calling Last on the projection
        /// alone need not invoke the selector for the earlier steps.
        /// </summary>
        static string Do(Session session, params string[] steps) => steps.Select(session.Do).ToArray().Last();

        /// <summary>
        /// Throws if the current page's binding context is not a bore setup.
        /// </summary>
        static BoreSetupViewModel Setup() => (BoreSetupViewModel)Screen.CurrentPage().BindingContext;

        /// Distance in metres (or bearing) from the entry to the exit the setup shows.
        static double Apart(BoreSetupViewModel s, bool bearing = false)
        {
            // Value throws if either end is still unset, so callers need both ends filled.
            Location start = new Location { Latitude = s.StartLatitude.Value, Longitude = s.StartLongitude.Value }, end = new Location { Latitude = s.EndLatitude.Value, Longitude = s.EndLongitude.Value };
            return bearing ? new CoordinateService().GetBearingBetweenPoints(start, end) : new CoordinateService().GetDistanceBetweenPoints(start, end);
        }

        /// Saves a copy of the app's demo plan under each name; gives the last file.
        static string Seed(params string[] names) => names.Select(name =>
        {
            var worksite = BoreFileService.CannedWorksite();
            worksite.SelectedBore.Name = name;
            return new BoreFileService(worksite, new WorksiteRepository()).WriteWorksiteToFile(worksite).Result;
        }).ToArray().Last();

        static BoreSetupViewModel NewSetup(RigConfiguration config, Worksite worksite = null)
        {
            // Each call points the data folder at a new temporary directory, so rig settings and
            // plans from other tests are not seen.
            Environment.SetEnvironmentVariable(StandInSettings.DataFolderVariable, Path.Combine(Path.GetTempPath(), "bp-tests-" + Guid.NewGuid().ToString("N")));
            // Without a worksite, the setup starts from one empty bore path.
            worksite ??= new Worksite(new List<BorePath> { new BorePath() });
            var rig = new RigSettingsService();
            // The configuration is saved before construction so the view model and the validator
            // both read these units.
            rig.SaveRigConfiguration(config);
            return new BoreSetupViewModel(worksite, new BoreFileService(worksite, new WorksiteRepository()), new DrillingEquipmentService(null), rig, new BoreSetupViewModelValidator(rig), new LocationService());
        }
    }
}
