/*
 * Drives the aerial bore-path page end to end through a text-command Session. Each test opens a
 * saved demo worksite from the home page, acts with simulated touches at screen pixels, and checks
 * both the screen text and the plan file written to BoreFileService.BorePlansFolder. Screen pixels
 * are turned into WGS84 points through the map's own conversion, so expected locations match what
 * a touch at that pixel produces. Private members of the page are reached by reflection to hand it
 * states from its own factory. Every helper reads the static Screen and map, so each test must
 * call Open first.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using BorePlannerLite.AerialView;
using BorePlannerLite.Host;
using BorePlannerLite.Services;
using BorePlannerLite.Views;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.Xamarin.Forms;
using Galrinor.BoreAssist.AerialView.Interfaces;
using Galrinor.BoreAssist.AerialView.Models;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.Repository.BorePlanRepository;
using Galrinor.BoreAssist.Services;
using Xamarin.Forms;
using Xunit;

namespace BorePlannerLite.Tests
{
    public class AerialTests
    {
        /// <summary>
        /// Set by Open. Every command helper below goes through it, so none works before Open.
        /// </summary>
        Session session;
        string Do(string command) => session.Do(command);
        static Point P(double x, double y) => new Point(x, y);

        /// The demo plan (60 m bore east, target at 30 m, gas line across at 20 m) and a 16 m square
        /// obstacle 20 m north of its 45 m mark, opened from home through "Manage existing plans".
        string Open()
        {
            // Home starts on a fresh data folder, so the plan saved below is the only file in the
            // plans folder, which Saved relies on.
            session = AppSession.Home();
            var worksite = BoreFileService.CannedWorksite();
            var centre = Coordinates.GetLocationStraightNorthFromLocation(Coordinates.GetLocationStraightEastFromLocation(worksite.SelectedBore.StartLocation, 45), 20);
            worksite.Obstacles.Add(new RectangleObstacle(centre) { Length = 16, Width = 16 });
            // The plan is written before the list is opened, which is why it appears as row 0.
            new BoreFileService(worksite, new WorksiteRepository()).SaveBoreFile();
            Do("tap MANAGE EXISTING PLANS");
            Do("row LoadBoreButtonList 0");
            return Do(""); // the first aerial view of an install bounces through the bore setup
        }

        static readonly CoordinateService Coordinates = new CoordinateService();
        /// <summary>
        /// The cast throws when the current page is not the aerial view, so these helpers fail fast
        /// after any navigation away.
        /// </summary>
        static AerialBorePathView Page => (AerialBorePathView)Screen.CurrentPage();
        static MapView Map => Page.FindByName<MapView>("AerialMapView");
        /// <summary>
        /// CenterAndScale viewpoints carry both TargetScale, used for zoom checks, and Rotation,
        /// used for turn checks.
        /// </summary>
        static Viewpoint View => Map.GetCurrentViewpoint(ViewpointType.CenterAndScale);
        /// <summary>
        /// Reads the file back from disk on each call, so asserts see what was written rather than
        /// the page's objects. Single throws if more than one plan file exists.
        /// </summary>
        static Worksite Saved() => new WorksiteRepository().Load(Directory.GetFiles(BoreFileService.BorePlansFolder).Single());
        const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;
        /// <summary>
        /// GetField gives null for a misspelt name, so the GetValue call then throws
        /// NullReferenceException.
        /// </summary>
        static T Field<T>(Page page, string name) => (T)typeof(AerialBorePathView).GetField(name, Hidden).GetValue(page);
        /// Hands the page a state, as 003's edit wheel state does through the page's reset callback.
        static void Hand(Page page, IAerialMapStateManager state) =>
            typeof(AerialBorePathView).GetMethod("ResetStateManager", Hidden).Invoke(page, new object[] { state });
        /// <summary>
        /// Projected to WGS84, X is longitude and Y is latitude, which is why asserts pair Y with
        /// Latitude and X with Longitude.
        /// </summary>
        static MapPoint Wgs84(Point screen) => (MapPoint)GeometryEngine.Project(Map.ScreenToLocation(screen), SpatialReferences.Wgs84);
        /// <summary>
        /// Each pair is (expected, actual), compared within the one tolerance.
        /// </summary>
        static void Near(double tolerance, params (double, double)[] pairs) => Assert.All(pairs, p => Assert.Equal(p.Item1, p.Item2, tolerance));
        /// <summary>
        /// The text is escaped so parentheses in ids such as "(AerialConfirmAdd)" match literally.
        /// </summary>
        static int Count(string screen, string text) => Regex.Matches(screen, Regex.Escape(text)).Count;

        /// Where the screen shows a named graphic ("EndPoint at 300,313").
        static Point At(string screen, string name, int nth = 0)
        {
            // nth is zero-based. Coordinates may be negative for graphics off screen. A name that
            // is absent throws from the indexer.
            var match = Regex.Matches(screen, name + @" at (-?\d+),(-?\d+)")[nth];
            return new Point(int.Parse(match.Groups[1].Value), int.Parse(match.Groups[2].Value));
        }

        /// <summary>
        /// Each point is one finger. Coordinates are rounded to whole pixels with the invariant
        /// culture, so no decimal comma reaches the command.
        /// </summary>
        string Touch(string kind, params Point[] at) =>
            Do($"touch #3 {kind} " + string.Join(" ", at.Select(p => FormattableString.Invariant($"{p.X:F0},{p.Y:F0}"))));
        string Tap(Point at) { Touch("down", at); return Touch("up", at); }
        /// <summary>
        /// A two-finger gesture with a single move from (a, b) to (toA, toB).
        /// </summary>
        string Fingers(Point a, Point b, Point toA, Point toB)
        {
            Touch("down", a, b);
            Touch("move", toA, toB);
            return Touch("up", toA, toB);
        }

        /// One finger from a point by dx,dy in four steps, then held there (a drag of the map or a graphic).
        string Drag(Point from, double dx, double dy)
        {
            Touch("down", from);
            // Twelve moves: steps 1 to 4 advance a quarter each (dx 40 gives 10, 20, 30, 40), and
            // steps 5 to 12 repeat the end point, so the finger rests at the goal before the
            // release.
            for (int step = 1; step <= 12; step++) Touch("move", from.Offset(dx * Math.Min(step, 4) / 4, dy * Math.Min(step, 4) / 4));
            return Touch("up", from.Offset(dx, dy));
        }

        [Fact]
        public void PlanIsDrawnAndGesturesPanZoomAndTurnTheMapUntilTheCompassTurnsItNorth()
        {
            var screen = Open();
            // Graphics without a Name attribute, such as rod segments, drop out here.
            var named = Map.GraphicsOverlays.SelectMany(o => o.Graphics).Select(g => g.Attributes.TryGetValue("Name", out var n) ? n : "").Where(n => !"".Equals(n));
            Assert.Equal("EndPoint Obstacle ScaleHandle ScaleHandle ScaleHandle ScaleHandle StartPoint TargetPoint UtilityLine UtilityVertex UtilityVertex", string.Join(" ", named.OrderBy(n => n)));
            // Overlay 2 holds one graphic per segment between consecutive rod points, hence the
            // rod point count minus one.
            Assert.Equal(Saved().SelectedBore.GetRodByRodPlan().Count() - 1, Map.GraphicsOverlays[2].Graphics.Count);

            // A 40,30 px pan must move the start point by exactly the same pixels.
            Assert.Equal(At(screen, "StartPoint").Offset(40, 30), At(Drag(P(200, 500), 40, 30), "StartPoint"));
            double scale = View.TargetScale;
            // The fingers go from 100 px apart to 200 px apart, which halves the scale (zooms in
            // twice).
            Fingers(P(150, 450), P(250, 450), P(100, 450), P(300, 450));
            Assert.Equal(scale / 2, View.TargetScale, 6);
            // A vertical finger pair turned horizontal is a quarter turn, so the rotation becomes
            // 90.
            screen = Fingers(P(200, 400), P(200, 500), P(150, 450), P(250, 450));
            Assert.Equal(90, View.Rotation, 6);
            Assert.Contains("<Compass> heading 90", screen);

            // The pan's release wrote the file. The compass tap below must leave this time
            // unchanged.
            var written = File.GetLastWriteTimeUtc(Directory.GetFiles(BoreFileService.BorePlansFolder).Single()); // written by the pan's release
            // A tap on the compass must only return the map to north; it must not count as a map
            // tap that opens the add wheel.
            screen = Tap(Page.FindByName<View>("Compass").Bounds.Center);
            Assert.Equal(0, View.Rotation);
            Assert.Contains("<Compass> heading 0", screen);
            Assert.DoesNotContain("(AerialAddUtility)", screen);
            Assert.Equal(written, File.GetLastWriteTimeUtc(Directory.GetFiles(BoreFileService.BorePlansFolder).Single()));
        }

        [Fact]
        public void DraggingTheEndOrAUtilityMovesItRedrawsAndWritesTheFile()
        {
            var screen = Open();
            var end = At(screen, "EndPoint");
            // The goal is taken before the drag, while the map still shows the end where the touch
            // starts.
            var goal = Wgs84(end.Offset(40, -30));
            // The easternmost extent of the rod segments grows when the end moves east and the
            // path is redrawn.
            double East() => Map.GraphicsOverlays[2].Graphics.Max(g => g.Geometry.Extent.XMax);
            double east = East();
            screen = Drag(end, 40, -30);
            var bore = Saved().SelectedBore;
            // Exact equality: the end is saved at precisely the location under the release point.
            Assert.Equal((goal.Y, goal.X), (bore.EndLocation.Latitude, bore.EndLocation.Longitude));
            Assert.True(East() > east);

            var line = At(screen, "UtilityLine");
            // The longitude change of a 30 px horizontal drag at the line's position. Every vertex
            // of the utility should shift by this amount.
            var shift = Wgs84(line.Offset(30, 0)).X - Wgs84(line).X;
            var before = Saved().Utilities.Single().Points.Select(p => p.Location.Longitude).ToList();
            Drag(line, 30, 0);
            Near(1e-7, before.Zip(Saved().Utilities.Single().Points, (b, p) => (b + shift, p.Location.Longitude)).ToArray());
        }

        [Fact]
        public void UtilityTappedOnTheMapIsRefusedWithoutDepthThenSavedAndDrawn()
        {
            Open();
            // A tap away from any item opens the add wheel.
            Assert.Contains("(AerialAddUtility)", Tap(P(100, 450)));
            Do("tap AerialAddUtility");
            // After AerialAddUtility, the tap at 100,450 that opened the wheel is the first point.
            // This second point makes the confirm button appear.
            Assert.Contains("(AerialConfirmAdd)", Tap(P(300, 480)));
            var first = Wgs84(P(100, 450));
            Do("tap AerialConfirmAdd");
            foreach (var step in new[] { "pick UtilityType Water", "type utilityLabel Water main", "type ClearanceWhole 1", "type DiameterPart 6" })
                Do(step);
            // Depth is still missing, so the save is refused and the file keeps only the demo gas
            // line.
            Assert.Contains("Information is either missing or invalid", Do("tap SaveUtility"));
            Assert.Single(Saved().Utilities);

            Do("type DepthWhole 4");
            var screen = Do("tap SaveUtility");
            var water = Saved().Utilities.Single(u => u.Label == "Water main");
            Assert.Equal((UtilityType.Water, 2), (water.Type, water.Points.Count));
            Near(2e-5, (first.Y, water.Points[0].Location.Latitude), (first.X, water.Points[0].Location.Longitude));
            // The typed feet and inches in metres: 6 in is 0.1524, 1 ft is 0.3048, and 4 ft is
            // 1.2192 on the second point.
            Near(1e-4, (0.1524, water.Diameter), (0.3048, water.Clearance), (1.2192, water.Points[1].Depth));
            // Two lines are drawn: the demo gas line and the new water main.
            Assert.Equal(2, Count(screen, "UtilityLine at"));
            Assert.DoesNotContain("(AerialCancelAdd)", screen);
        }

        [Fact]
        public void EditWheelEditsAUtilityAndDeletesATargetWritingTheFile()
        {
            var screen = Open();
            // A tap 10 px below a vertex still hits the utility and opens the edit wheel.
            Assert.Contains("(AerialEdit)", Tap(At(screen, "UtilityVertex").Offset(0, 10)));
            Do("tap AerialEdit");
            Do("type utilityLabel Gas service");
            Do("tap SaveUtility");
            Assert.Equal("Gas service", Saved().Utilities.Single().Label);

            // A target's wheel offers delete but no edit.
            Assert.DoesNotContain("(AerialEdit)", Tap(At(screen, "TargetPoint")));
            screen = Do("tap AerialDelete");
            Assert.Empty(Saved().SelectedBore.TargetPoints);
            Assert.DoesNotContain("TargetPoint at", screen);
        }

        /// <summary>
        /// Records the last toast. HideToast clears it, so a test can tell that the hide happened.
        /// </summary>
        sealed class Toast : IToastDisplay
        {
            public string Shown;
            public void ShowToast(string text) => Shown = text;
            public void HideToast() => Shown = null;
        }

        /// The states 003 hands to the app's factory, which the app's own wheels never open.
        [Fact]
        public void FactoryStatesScaleAndTurnAnObstacleAndAddATargetAndANote()
        {
            Open();
            var page = Page;
            // The page's own factory and worksite instances, so the states below act on what the
            // page draws and saves.
            var factory = Field<IAerialMapStateManagerFactory>(page, "_stateManagerFactory");
            var worksite = Field<Worksite>(page, "_worksite");
            Hand(page, factory.ScaleObjectStateManager(new AerialObstacle(worksite.Obstacles[0], worksite)));
            // The second of the four handles. Dragging it 20 px east widens the obstacle by the
            // ground distance of those 20 px (metres).
            var east = At(Do(""), "ScaleHandle", 1);
            double metres = Coordinates.GetDistanceBetweenPoints(new Location(Wgs84(east)), new Location(Wgs84(east.Offset(20, 0))));
            Assert.Equal(4, Count(Drag(east, 20, 0), "ScaleHandle at"));
            var obstacle = Saved().Obstacles.Single();
            // The length stays 16 and the width grows by that distance, within 1 cm.
            Near(0.01, (16, obstacle.Length), (16 + metres, obstacle.Width));
            // A tap away from the obstacle ends scaling, so the handles are no longer drawn.
            Tap(P(200, 500));
            var screen = Do("");
            Assert.DoesNotContain("ScaleHandle at", screen);

            var centre = At(screen, "Obstacle");
            double Bearing(IObstacle o) => Coordinates.GetBearingBetweenPoints(o.Location, o.Vertices[0]);
            Hand(page, factory.RotatingObstacleStateManager(Map.GraphicsOverlays[1].Graphics.Single()));
            // The finger goes from 60 px east of the centre to 60 px up and right of it. That is a
            // 45° counterclockwise turn on a north-up map, so the first vertex's bearing drops by
            // 45° and the size is kept.
            Touch("down", centre.Offset(60, 0));
            Touch("move", centre.Offset(60, -60));
            screen = Touch("up", centre.Offset(60, -60));
            var turned = Saved().Obstacles.Single();
            Near(0.5, (Bearing(obstacle) - 45, Bearing(turned)), (obstacle.Length, turned.Length), (obstacle.Width, turned.Width));

            var at = At(screen, "TargetPoint").Offset(40, 0);
            // Metres along the bore under the tap point. The saved target must match this within 2
            // cm.
            double along = Coordinates.GetPoint3DFromLocation(worksite.SelectedBore, new Location(Wgs84(at))).X;
            // The callback returns the page to the base map state after the target dialog.
            Hand(page, factory.AddTargetStateManager(new Point2D(at.X, at.Y), () => Hand(page, factory.BaseMapAerialStateManager())));
            // Handing this state opens the target input at once, with no further tap.
            Assert.IsType<TargetInput>(Screen.CurrentPage());
            Assert.Equal(2, Count(Do("tap SaveTarget"), "TargetPoint at"));
            Assert.Equal(along, Saved().SelectedBore.TargetPoints.Last().X, 0.02);

            var toast = new Toast();
            // The toast asks for a location. A tap opens the details prompt and hides the toast,
            // and the answer is saved as the annotation's text at the tapped latitude.
            Hand(page, factory.AddMetaDataStateManager(toast, WorksiteMetadataType.Annotation));
            Assert.Equal("Choose location to add annotation.", toast.Shown);
            Assert.Contains("[prompt] Details", Tap(P(200, 500)));
            Assert.Null(toast.Shown);
            Assert.Contains("Annotation at 200,500", Do("answer Dig by hand"));
            var note = Saved().Annotations.Single();
            Assert.Equal(("Dig by hand", Wgs84(P(200, 500)).Y), (note.Text, note.Location.Latitude));
        }

        [Fact]
        public void MenuOpensBoreSetupWhoseSaveRedrawsAndSaveAndExitGoesHome()
        {
            Open();
            double scale = View.TargetScale;
            Assert.Contains("row 0: Bore setup \n      row 1: Save & exit", Do("tap NavigationBarButton").Replace("\r", ""));
            // Row 0 of the menu is Bore setup.
            Do("row #1 0");
            Assert.IsType<BoreSetup>(Screen.CurrentPage());
            Do("type CenterLineDistance 300");
            Do("tap SaveBore");
            Assert.IsType<AerialBorePathView>(Screen.CurrentPage());
            // 300 ft is 91.44 m. The longer bore makes the map zoom out to fit it, so the scale
            // grows by more than 1.4 times.
            Assert.Equal(91.44, Saved().SelectedBore.CenterLineDistance, 0.01);
            Assert.True(View.TargetScale > scale * 1.4);
            Do("tap NavigationBarButton");
            Do("row #1 1");
            Assert.IsType<MainPage>(Screen.CurrentPage());
        }

        [Fact]
        public void TapOpensTheEditWheelOnItemsTheAddWheelElsewhereAndClosesAnOpenWheel()
        {
            Open();
            string TapOn(string name, double dx = 0)
            {
                // The item's position is read again from a fresh screen, since earlier taps may
                // have changed what is drawn.
                var screen = Tap(At(Do(""), name).Offset(dx, 0));
                return string.Join(" ", new[] { "AerialAddUtility", "AerialEdit", "AerialDelete" }.Where(id => screen.Contains($"({id})")));
            }
            // The second tap at the same spot only closes the open wheel. A tap on the start point
            // itself opens neither wheel.
            Assert.Equal("AerialAddUtility", TapOn("StartPoint", 30)); // on the path's rods, which carry no name
            Assert.Equal("", TapOn("StartPoint", 30));
            Assert.Equal("", TapOn("StartPoint"));
            Assert.Equal("AerialEdit AerialDelete", TapOn("Obstacle"));
        }

        [Fact]
        public void AddingAUtilityConfirmsFromItsSecondPointIgnoresDragsAndTheTrashCancels()
        {
            Open();
            // Overlay 4 holds utility graphics. Once the cancelled utility is cleared, the demo
            // gas line's line and two vertices leave 3.
            int Drawn() => Map.GraphicsOverlays[4].Graphics.Count;
            Tap(P(100, 450));
            var screen = Do("tap AerialAddUtility");
            Assert.Equal((1, 0), (Count(screen, "(AerialCancelAdd)"), Count(screen, "(AerialConfirmAdd)")));
            int one = Drawn();
            // A drag pans the map and adds no point.
            Drag(P(200, 520), 40, 0);
            Assert.Equal(one, Drawn());
            Assert.Contains("(AerialConfirmAdd)", Tap(P(300, 450)));
            Assert.True(Drawn() > one);

            screen = Do("tap AerialCancelAdd");
            // The trash drops the utility in progress: no cancel button, 3 graphics left, and
            // still one utility in the worksite.
            Assert.Equal((0, 3, 1), (Count(screen, "(AerialCancelAdd)"), Drawn(), Field<Worksite>(Page, "_worksite").Utilities.Count));
            Assert.Contains("(AerialAddUtility)", Tap(P(100, 450)));
            // On a new add, confirm appears only from the second point.
            Assert.DoesNotContain("(AerialConfirmAdd)", Do("tap AerialAddUtility"));
            Tap(P(300, 450));
            Do("tap AerialConfirmAdd");
            // Cancelling the details dialog returns to adding with confirm still shown, and
            // nothing is saved.
            screen = Do("tap CancelUtility");
            Assert.Equal((1, 1), (Count(screen, "(AerialConfirmAdd)"), Saved().Utilities.Count));
        }
    }
}
