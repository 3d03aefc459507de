/*
 * Exercises the bore profile page. A 200 ft bore is set up from home, then the SkiaSharp canvas is
 * driven with touch commands at pixels computed from the view model's own point conversion.
 * Results are checked in the saved plan file, in pixel colours of a saved PNG, and in the rod
 * table text. The later tests build the input view models and the touch tracker directly on a
 * small flat worksite, with no UI.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BorePlannerLite.Host;
using BorePlannerLite.Services;
using BorePlannerLite.ViewModels;
using BorePlannerLite.Views;
using Galrinor.BoreAssist.Calc;
using Galrinor.BoreAssist.Dtos;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.Repository.BorePlanRepository;
using Galrinor.BoreAssist.Services;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;
using Location = Galrinor.BoreAssist.Models.Location;

namespace BorePlannerLite.Tests
{
    public class ProfileTests
    {
        const string Canvas = "touch BoreProfileCanvas ";

        /// A 200 ft bore planned from home (entry -20°, exit 20°, product bend limit 300 ft), shown in the profile.
        static Session Profile()
        {
            var session = AppSession.Home();
            Do(session, "tap CREATE A NEW BORE PLAN", "type BoreName Elm St crossing", "type StartLatitude 44.97780", "type StartLongitude -93.26500",
                "type EndLatitude 44.97780", "type EndLongitude -93.26423", "type StartDepthWhole 0", "type EndDepthWhole 0", "type StartElevation 100",
                "type EntryAngle -20", "type ExitAngle 20", "type FirstRodLength 10", "type PipeDiameter 4", "type PipeBendRadiusWhole 300", "tap SaveBore", "tap profileIcon");
            return session;
        }

        /// <summary>
        /// Returns only the last step's screen; Aggregate discards the earlier ones.
        /// </summary>
        static string Do(Session session, params string[] steps) => steps.Aggregate("", (_, step) => session.Do(step));
        static string Tap(Session session, string at) => Do(session, Canvas + "down " + at, Canvas + "up " + at);
        static BorePathProfileViewModel View() => (BorePathProfileViewModel)Screen.CurrentPage().BindingContext;
        static Worksite Saved() => new WorksiteRepository().Load(Directory.GetFiles(BoreFileService.BorePlansFolder).Single());

        /// The canvas pixel of a bore point (metres along, metres above the start's ground), by the view's own conversion.
        static string At(Session session, double x, double y)
        {
            session.Do(""); // lets a profile rebuilt on reappearing be laid out and painted
            // Two view points, 100 units apart on each axis, give a linear mapping that is
            // inverted here. With o.X at 0 and u.X at 10 m, x = 5 m gives 200 × 5 / 10 = 100 px.
            // The factor 200 over 100 units means canvas pixels are twice the view's units.
            // Casting to int truncates toward zero.
            Point3D o = View().ConvertToBorePathPoint(new SKPoint(0, 0)), u = View().ConvertToBorePathPoint(new SKPoint(100, 100));
            return $"{(int)(200 * (x - o.X) / (u.X - o.X))},{(int)(200 * (y - o.Y) / (u.Y - o.Y))}";
        }

        /// Canvas pixels of a colour, anywhere or within 15 px of a canvas point.
        static int Pixels(Session session, SKColor colour, string near = "-1,-1")
        {
            // The canvas image is saved into the data folder, so each test's fresh folder gets its
            // own image.
            string png = Path.Combine(Xamarin.Essentials.StandInSettings.DataFolder, "canvas.png");
            session.Do("save BoreProfileCanvas " + png);
            using var bitmap = SKBitmap.Decode(png);
            var (c, pixels, w) = (near.Split(',').Select(int.Parse).ToArray(), bitmap.Pixels, bitmap.Width);
            // Pixel i lies at column i % w and row i / w. With near left as "-1,-1" every pixel
            // counts; otherwise only those within a 30 px square around the point count.
            return Enumerable.Range(0, pixels.Length).Count(i => pixels[i] == colour && (c[0] < 0 || Math.Abs(i % w - c[0]) < 15 && Math.Abs(i / w - c[1]) < 15));
        }

        /// A target 100 ft along, 6 ft deep, and a water line crossing 150 ft along, 3 ft deep, through the add wheel.
        static void AddTargetAndUtility(Session session)
        {
            // 100 ft (30.48 m) along and 1 m below ground opens the add wheel. The dialog's fields
            // are in feet.
            Tap(session, At(session, 30.48, -1));
            Do(session, "tap AddTargetButton", "type TargetDistanceWhole 100", "type TargetDistancePart 0", "type TargetDepthWhole 6", "type TargetDepthPart 0", "tap SaveTarget");
            // The typed distance of 150 ft is 45.72 m along.
            Tap(session, At(session, 45, -1));
            Do(session, "tap AddUtilityButton", "pick UtilityTypePicker Water", "type UtilityDistanceWhole 150", "type UtilityDistancePart 0",
                "type UtilityDepthWhole 3", "type UtilityDepthPart 0", "type UtilityClearanceWhole 1", "type UtilityDiameter 6", "tap SaveUtility");
        }

        [Fact]
        public void ToggleBarSwitchesAerialAndProfileBothWays()
        {
            var session = Profile();
            var stack = Application.Current.MainPage.Navigation.NavigationStack;
            int depth = stack.Count;
            session.Do("tap aerialIcon");
            // Aerial replaces the profile, so the stack is one page shorter; the profile icon
            // brings it back at the same depth.
            Assert.Equal((typeof(AerialBorePathView), depth - 1), (Screen.CurrentPage().GetType(), stack.Count));
            session.Do("tap profileIcon");
            Assert.Equal((typeof(BorePathProfileView), depth), (Screen.CurrentPage().GetType(), stack.Count));
        }

        [Fact]
        public void ProfileDrawsPansZoomsAndTablesRodsWithOverbends()
        {
            var session = Profile();
            // Counts are checked against ranges rather than exact values.
            Assert.InRange(Pixels(session, new SKColor(105, 164, 0)), 200, 5000); // ground line
            Assert.InRange(Pixels(session, new SKColor(255, 226, 0)), 200, 5000); // bore path, over its bend limit
            Assert.InRange(Pixels(session, SKColors.Red), 50, 5000); // start and end

            // The fitted profile puts the start at 40 px and the end at 360 px.
            Assert.Equal(("40", "360"), (At(session, 0, 0).Split(',')[0], At(session, Saved().SelectedBore.End.X, 0).Split(',')[0])); // both ends inside the margins
            var view = View();
            // Metres along at a canvas x in view units. The span is measured between units 20 and
            // 180.
            double Along(float x) => view.ConvertToBorePathPoint(new SKPoint(x, 50)).X;
            double span = Along(180) - Along(20);
            // Each finger moves 1 px outward, 100 px apart to 102, so the span shrinks by between
            // 1% and 3%.
            Do(session, Canvas + "down 150,150 250,150", Canvas + "move 149,150 251,150", Canvas + "up 149,150 251,150");
            Assert.InRange(Along(180) - Along(20), span / 1.03, span / 1.01); // a 2 px pinch zooms in from the fit
            Do(session, Canvas + "down 150,150 250,150", Canvas + "move 125,150 275,150", Canvas + "move 100,150 300,150", Canvas + "up 100,150 300,150");
            Assert.InRange(Along(180) - Along(20), span * 0.4, span * 0.7);
            // A one-finger drag of 100 touch pixels to the left is 50 view units, so unit 100 then
            // shows what lay 50 units to its right.
            double middle = Along(100), metresPerUnit = (Along(180) - Along(20)) / 160;
            Do(session, Canvas + "down 300,150", Canvas + "move 250,150", Canvas + "move 200,150", Canvas + "up 200,150");
            Assert.Equal(middle + 50 * metresPerUnit, Along(100), 3);

            var screen = session.Do("");
            Assert.Contains("Radius exceeds defined bend limit", screen);
            // Row 1 is the second rod, the first one over the bend limit, shown in feet and
            // inches.
            Assert.Contains("row 1: 1 | 9'5\" | L0'0\" | 10'0\" | 96'9\" | 3'3\" | -18.0° | 0.0° | 291'4\"", screen);
            // Builds a row from the table's item template and binds it to rod 1, to check that its
            // first BoxView takes the overbend colour.
            var row = (Grid)Screen.Descendants(Screen.CurrentPage()).OfType<CollectionView>().Single().ItemTemplate.CreateContent();
            row.BindingContext = view.RodValues[1];
            Assert.Equal((Highlight.None, Highlight.Overbend, Color.FromHex("#FCEE62")), (view.RodValues[0].Highlight, view.RodValues[1].Highlight, row.Children.OfType<BoxView>().First().Color));
        }

        [Fact]
        public void AddWheelAddsTargetUtilityAndTopographyToThePlan()
        {
            var session = Profile();
            Assert.Contains("<AddWheel>", Tap(session, At(session, 30.48, -1)));
            // Blank distance fields refuse the save; the dialog stays open and the file has no
            // target.
            Assert.Contains("Information is either missing or invalid", Do(session, "tap AddTargetButton", "type TargetDistanceWhole", "type TargetDistancePart", "tap SaveTarget"));
            Assert.IsType<TargetInput>(Screen.CurrentPage());
            Assert.Empty(Saved().SelectedBore.TargetPoints);
            session.Do("tap CancelTarget");

            AddTargetAndUtility(session);
            Tap(session, At(session, 15, 0.5));
            // The saved elevation below is exactly 103 ft (31.3944 m), so the "103.5" typed into
            // the whole-feet field does not end up in it.
            Do(session, "tap AddTopographyButton", "type TopographyDistanceWhole 50", "type TopographyDistancePart 0", "type TopographyElevationWhole 103", "type TopographyElevationWhole 103.5", "type TopographyElevationPart 0", "tap SaveTopography");

            var site = Saved();
            var bore = site.SelectedBore;
            var target = Assert.Single(bore.TargetPoints);
            // 100 ft is 30.48 m along, and 6 ft is 1.8288 m below the ground line.
            Assert.Equal((30.48, 1.8288), (target.X, Math.Round(bore.GetTopographyHeight(target.X) - target.Y, 4)));
            // The replanned rod path passes through the target's height within 1 cm.
            Assert.Equal(target.Y, LineMath.GetHeightOfLineAtX(bore.GetRodByRodPlan().Select(r => (Point3D)r).ToList(), target.X), 2);
            Assert.Equal(("Water", UtilityType.Water), (site.Utilities.Single().Label, site.Utilities.Single().Type));
            Assert.Contains(bore.TopographyPoints, t => Math.Abs(t.RelativeBorePoint.X - 15.24) < 1e-6 && Math.Abs(t.Elevation - 31.3944) < 1e-4);
            // Grey fill near the target shows that the canvas was redrawn after the dialogs.
            Assert.InRange(Pixels(session, new SKColor(194, 194, 194), At(session, target.X, target.Y)), 300, 900); // redrawn: the target's fill
        }

        [Fact]
        public void TapsReportedWithSmallMovesStillOpenTheWheelOrTheEndsDialog()
        {
            var session = Profile();
            string Jitter(string at)
            {
                var p = at.Split(',').Select(int.Parse).ToArray();
                session.Do($"{Canvas}down {p[0]},{p[1]}");
                foreach (int dx in new[] { 4, 6, 8, 6 })
                    session.Do($"{Canvas}move {p[0] + dx},{p[1]}");
                // Moves of 4 to 8 px and a release 6 px from the press must still count as a tap.
                return session.Do($"{Canvas}up {p[0] + 6},{p[1]}");
            }
            Assert.Contains("<AddWheel>", Jitter(At(session, 30.48, -1)));
            Tap(session, "2,2"); // only closes the wheel
            // A jittered tap on the end opens the topography dialog directly, with no wheel.
            Jitter(At(session, Saved().SelectedBore.End.X, 0));
            Assert.IsType<TopographyInput>(Screen.CurrentPage());
        }

        [Fact]
        public void BaseUserCannotTypeATargetsAzimuthOrSideOffset()
        {
            var session = Profile();
            Tap(session, At(session, 30.48, -1));
            Do(session, "tap AddTargetButton", "type TargetDistanceWhole 100", "type TargetDistancePart 0", "type TargetDepthWhole 6", "type TargetDepthPart 0");
            // The azimuth field takes no input. The left/right value typed next is not saved
            // either: Z stays 0.
            Assert.StartsWith("read-only: nothing typed", session.Do("type TargetAzimuth 10"));
            Do(session, "type TargetLeftRightWhole 5", "tap SaveTarget");
            var target = Assert.Single(Saved().SelectedBore.TargetPoints);
            Assert.Equal((30.48, 0.0, 0.0), (target.X, target.Azimuth ?? 0, target.Z));
        }

        [Fact]
        public void EditWheelEditsAndDeletesEndTopographyOpensDirectly()
        {
            var session = Profile();
            AddTargetAndUtility(session);
            // The pixel comes from the saved depth, so it lands on the drawn target.
            var target = At(session, 30.48, Saved().SelectedBore.TargetPoints[0].Y);
            Assert.Contains("<EditWheel>", Tap(session, target));
            Assert.InRange(Pixels(session, new SKColor(255, 196, 36), target), 5, 900); // drawn selected
            Assert.DoesNotContain("Wheel>", Tap(session, At(session, 15, -1))); // a touch elsewhere only closes the wheel
            Assert.Equal(0, Pixels(session, new SKColor(255, 196, 36), target)); // and ends the selection
            Tap(session, target);
            session.Do("tap EditButton");
            // The edit dialog opens pre-filled with the saved 6 ft.
            Assert.Equal("6", ((TargetInput)Screen.CurrentPage()).ViewModel.DepthWhole);
            Do(session, "type TargetDepthWhole 8", "tap SaveTarget");
            var bore = Saved().SelectedBore;
            // 8 ft is 2.4384 m below the ground line.
            Assert.Equal(2.4384, Math.Round(bore.GetTopographyHeight(30.48) - bore.TargetPoints.Single().Y, 4));

            // The water line at 150 ft (45.72 m) along and 3 ft (0.9144 m) deep.
            Assert.Contains("<EditWheel>", Tap(session, At(session, 45.72, -0.9144)));
            session.Do("tap DeleteButton");
            Assert.Empty(Saved().Utilities);
            Tap(session, At(session, 0, 0));
            // A tap on the start opens its topography point with its elevation of 100 ft.
            Assert.Equal("100", ((TopographyInput)Screen.CurrentPage()).ViewModel.ElevationWhole);
        }

        [Fact]
        public void DraggedTargetIsSavedWhenTheDragEnds()
        {
            var session = Profile();
            AddTargetAndUtility(session);
            var file = Directory.GetFiles(BoreFileService.BorePlansFolder).Single();
            var (before, start) = (File.ReadAllText(file), At(session, 30.48, Saved().SelectedBore.TargetPoints[0].Y).Split(',').Select(int.Parse).ToArray());
            session.Do($"{Canvas}down {start[0]},{start[1]}");
            foreach (int dx in new[] { 4, 8, 12, 40, 70, 100, 130, 150 })
                session.Do($"{Canvas}move {start[0] + dx},{start[1]}");
            // The file is unchanged during the drag and is written only on release.
            Assert.Equal(before, File.ReadAllText(file));
            session.Do($"{Canvas}up {start[0] + 150},{start[1]}");
            // A 150 px drag moves the target to between 45 and 60 m along.
            Assert.InRange(Saved().SelectedBore.TargetPoints.Single().X, 45, 60);
        }

        [Fact]
        public void AfterDialogsTheProfileIsFittedToItsCanvasAndATargetDragUnlocksAtFivePercentOfItsWidth()
        {
            var session = Profile();
            var end = At(session, 60.96, 0);
            Tap(session, At(session, 30.48, -1));
            Do(session, "tap AddTargetButton", "tap CancelTarget");
            // A cancelled dialog leaves the end at the same pixel, so the refit gives an identical
            // view.
            Assert.Equal(end, At(session, 60.96, 0));
            AddTargetAndUtility(session);
            var start = At(session, 30.48, Saved().SelectedBore.TargetPoints[0].Y).Split(',').Select(int.Parse).ToArray();
            session.Do($"{Canvas}down {start[0]},{start[1]}");
            for (int step = 1; step <= 8; step++)
                session.Do($"{Canvas}move {start[0] + step * 60 / 8},{start[1]}");
            session.Do($"{Canvas}up {start[0] + 60},{start[1]}");
            // The saved X matches the release pixel halved into view units and converted, within 1
            // m.
            Assert.Equal(View().ConvertToBorePathPoint(new SKPoint((start[0] + 60) / 2f, 0)).X, Saved().SelectedBore.TargetPoints.Single().X, 1);
        }

        [Fact]
        public void TopographyTableListsPointsInFeetAndCancelCloses()
        {
            var session = Profile();
            var screen = Do(session, "tap NavigationBarButton", "row #1 1");
            Assert.IsType<TopographyTablePage>(Screen.CurrentPage());
            Assert.Contains("row 0: 0.00 | ft | 100.00 | ft | 44.977800 | -93.265000", screen);
            // Two rows in all. Row 0 is the start: 0 ft along, 100 ft elevation, and its latitude
            // and longitude.
            Assert.Equal(2, screen.Split("row ").Length - 1);
            session.Do("tap CancelTopographyTable");
            // Cancel closes the modal table, leaving the modal stack empty.
            Assert.Equal((typeof(BorePathProfileView), 0), (Screen.CurrentPage().GetType(), Application.Current.MainPage.Navigation.ModalStack.Count));
        }

        [Fact]
        public void MenuOpensBoreSetupAndSaveAndExitGoesHome()
        {
            var session = Profile();
            Assert.Contains("\"Elm St crossing\" (BoreName)", Do(session, "tap NavigationBarButton", "row #1 0"));
            Do(session, "type PipeBendRadiusWhole 250", "tap SaveBore");
            Assert.IsType<BorePathProfileView>(Screen.CurrentPage());
            // 250 ft is 76.2 m.
            Assert.Equal(76.2, Saved().SelectedBore.Equipment.PipeBendLimit.Value, 3);
            // Row 2 of this menu is Save & exit.
            Do(session, "tap NavigationBarButton", "row #1 2");
            Assert.IsType<MainPage>(Screen.CurrentPage());

            Do(session, "tap MANAGE EXISTING PLANS", "row LoadBoreButtonList 0");
            var (output, console) = (new StringWriter(), Console.Out);
            Console.SetOut(output);
            // Idiom and console are both restored in finally. The captured output must not contain
            // the word "exception".
            Device.SetIdiom(TargetIdiom.Tablet); // the menu stays beside the view (split) and still works
            try
            {
                Do(session, "tap profileIcon", "row #1 2", "tap MANAGE EXISTING PLANS", "row LoadBoreButtonList 0", "row #1 1");
                Assert.IsType<MainPage>(Screen.CurrentPage());
            }
            finally { Device.SetIdiom(TargetIdiom.Phone); Console.SetOut(console); }
            Assert.DoesNotContain("exception", output.ToString());
        }

        /// A flat 60 m bore at ground level.
        static Worksite Site()
        {
            var start = new Location { Latitude = 44.9778, Longitude = -93.265 };
            // Rods of 3 m along a flat 60 m bore. Topography starts at 0 and is then extended to
            // cover every bore point.
            var bore = new BorePath { Start = new TargetPoint(), End = new TargetPoint { X = 60 }, StartLocation = start,
                EndLocation = new CoordinateService().GetLocationStraightEastFromLocation(start, 60), Equipment = new DrillEquipment { FirstRodLength = 3, RodLength = 3 } };
            bore.TopographyPoints.Add(new TopographyPoint(bore, 0, 0));
            bore.AdjustTopographyToCoverAllBorePoints();
            return new Worksite(new List<BorePath> { bore });
        }

        static readonly UnitsService Feet = new UnitsService(new RigConfiguration());
        static readonly System.Drawing.Color Red = System.Drawing.Color.Red, Black = System.Drawing.Color.Black;

        [Fact]
        public void UtilityInputNeedsAllFieldsAndTypeNamesItUntilTyped()
        {
            var site = Site();
            // A utility 9.144 m (30 ft) along and 0.6096 m (2 ft) below.
            var input = new UtilityInputViewModel(site, Feet, 9.144, -0.6096);
            Assert.False(input.Save());
            // Clearance and diameter are missing and turn red; distance and depth were given and
            // stay black.
            Assert.Equal((true, Red, Red, Black, Black), (input.MissingInformation, input.ClearanceLabelColor, input.DiameterLabelColor, input.DistanceLabelColor, input.DepthLabelColor));
            input.Type = UtilityType.Gas;
            // The name follows the type until NameIsDirty is set.
            Assert.Equal("Gas", input.Name);
            (input.NameIsDirty, input.Name, input.Type, input.ClearanceWhole, input.DiameterPart) = (true, "Main", UtilityType.Water, "1", "4");
            Assert.True(input.Save());
            var utility = Assert.Single(site.Utilities);
            // A clearance of 1 ft is 0.3048 m.
            Assert.Equal(("Main", 0.3048f, 9.144, -0.6096), (utility.Label, utility.Clearance, Math.Round(utility.Points[0].PointOn(site.SelectedBore).X, 4), Math.Round(utility.Points[0].PointOn(site.SelectedBore).Y, 4)));
        }

        [Fact]
        public void TargetInputRefusesBadPitchAndDuplicateOfStart()
        {
            var bore = Site().SelectedBore;
            var input = new TargetInputViewModel(bore, Feet, 18.288, -1.524) { Pitch = "steep" };
            Assert.False(input.Save());
            // A pitch that is not a number turns its label red and counts as missing information.
            Assert.Equal((true, Red, Black), (input.MissingInformation, input.PitchLabelColor, input.DepthLabelColor));
            (input.Pitch, input.DistanceWhole, input.DistancePart, input.DepthWhole, input.DepthPart) = ("", "0", "0", "0", "0");
            Assert.False(input.Save());
            // Zero distance and depth duplicate the start point, so the save is refused, though
            // nothing is missing.
            Assert.Equal((false, true), (input.MissingInformation, input.DuplicateTargetPoints));
            (input.DistanceWhole, input.DepthWhole) = ("60", "5");
            Assert.True(input.Save());
            // 60 ft is 18.288 m and 5 ft is 1.524 m. An empty pitch is saved as Unspecified.
            Assert.Equal((18.288, -1.524, PitchType.Unspecified), (bore.TargetPoints.Single().X, Math.Round(bore.TargetPoints.Single().Y, 4), bore.TargetPoints.Single().PitchType));
        }

        [Fact]
        public void TopographyInputNeedsDistanceAndElevation()
        {
            var bore = Site().SelectedBore;
            var input = new TopographyInputViewModel(bore, Feet, 15.24, 1) { ElevationWhole = "", ElevationPart = null };
            Assert.False(input.Save());
            // A blank whole part and a null fractional part count as missing elevation.
            Assert.Equal((true, Black, Red), (input.MissingInformation, input.DistanceLabelColor, input.ElevationLabelColor));
            input.ElevationWhole = "103";
            Assert.True(input.Save());
            // The two points from Site plus the new one.
            Assert.Equal(3, bore.TopographyPoints.Count);
        }

        [Fact]
        public void TouchTrackingPansWithOneFingerAndPinchesWithTwo()
        {
            var touch = new TouchTrackingService();
            touch.Track(0, new SKPoint(10, 5));
            touch.Track(0, new SKPoint(16, 5));
            // Finger 0 moves from 10 to 16, so DeltaX is 6, and one finger leaves the scale at 1.
            Assert.Equal((false, 6.0, 1f), (touch.IsMultiTouch(), touch.DeltaX(0), touch.DeltaScale()));
            touch.Track(1, new SKPoint(36, 5));
            touch.Track(1, new SKPoint(46, 5));
            // The finger distance goes from 20 (16 to 36) to 30 (16 to 46), a scale of 1.5. The
            // gesture starts at the midpoint of 16 and 36, which is 26.
            Assert.Equal((true, 1.5f, 26.0), (touch.IsMultiTouch(), touch.DeltaScale(), touch.GestureStartX()));
            touch.StopTracking();
            // StopTracking resets tracking to no fingers, zero movement and a scale of 1.
            Assert.Equal((false, 0.0, 1f), (touch.IsMultiTouch(), touch.DeltaX(0), touch.DeltaScale()));
        }
    }
}
