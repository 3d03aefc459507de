/*
 * Draws a fixed worksite's bore profile onto a 400 by 200 SkiaSharp surface and checks what the
 * view shows and how it reacts to input. It reads pixels back, taps, drags, zooms and pans.
 * ViewSite builds the site, and each test gets a fresh site, surface, converter and manager, all
 * sharing that one Worksite. The converter maps between bore metres and screen pixels, so tests
 * compute the expected model values through it. Every test draws before it queries or moves
 * anything.
 */
using System.Collections.Generic;
using System.Linq;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.ProfileView;
using Galrinor.BoreAssist.Services;
using SkiaSharp;
using Xunit;
using ModelTarget = Galrinor.BoreAssist.Models.TargetPoint;
using ModelTopography = Galrinor.BoreAssist.Models.TopographyPoint;

namespace Galrinor.BoreAssist.Tests
{
    /// <summary>
    /// A 60 m bore heading east from the default site, flat ground: one target at 30 m,
    /// a gas line crossing at 20 m, a 4 m square obstacle at 45 m and a tie-down.
    /// </summary>
    internal static class ViewSite
    {
        /// <summary>
        /// The bore lies at ground level. Start and end are at Y 0 with pitches of -0.2 and 0.2,
        /// and the only target is 3 m down.
        /// </summary>
        public static Worksite Build()
        {
            var bore = new BorePath
            {
                Name = "B1",
                Start = new ModelTarget { X = 0, Y = 0, Pitch = -0.2 },
                End = new ModelTarget { X = 60, Y = 0, Pitch = 0.2 },
                StartLocation = BoreLocationDefaults.CalrivioFactory(),
            };
            // The end location is placed 60 m east, matching End.X, so map distance and profile
            // distance agree.
            bore.EndLocation = new CoordinateService().GetLocationStraightEastFromLocation(bore.StartLocation, 60);
            // The first ground point is added directly at distance 0 and elevation 0.
            // AddTopography then adds the 60 m point, giving flat ground.
            bore.TopographyPoints.Add(new ModelTopography(bore, 0, 0));
            bore.AddTopography(60, 0);
            bore.AddTarget(new ModelTarget { X = 30, Y = -3 }, PitchType.Unspecified);
            var site = new Worksite(new List<BorePath> { bore });
            // The two utility points share X 20 and Y -2 and sit 10 m either side of the bore, so
            // the line crosses the profile at 20 m.
            site.Utilities.Add(new Utility
            {
                Label = "Gas", Diameter = 0.2f, Clearance = 0.3f, Type = UtilityType.Gas,
                Points = new List<UtilityDataPoint>
                {
                    new UtilityDataPoint(bore, new Point3D { X = 20, Y = -2, Z = -10 }),
                    new UtilityDataPoint(bore, new Point3D { X = 20, Y = -2, Z = 10 }),
                },
            });
            // Length and width are set after construction, making a 4 m square centred at 45 m, 2
            // m down and 2 m high.
            var obstacle = new RectangleObstacle(bore, new Point3D { X = 45, Y = -2 }) { Height = 2 };
            obstacle.Length = 4;
            obstacle.Width = 4;
            site.Obstacles.Add(obstacle);
            var tieDown = new TieDown { Title = "oak", StartLocation = new TieDownPoint(bore.StartLocation) };
            tieDown.SetDistance(25);
            site.TieDowns.Add(tieDown);
            return site;
        }
    }

    public class ProfileViewTests
    {
        /// <summary>
        /// The surface size, passed both to the converter and to every DrawBore call.
        /// </summary>
        private const int W = 400, H = 200;
        private static readonly RigConfiguration Metric = new RigConfiguration { DistanceUnitType = RigConfigurationEnums.DistanceUnitType.Metric };

        /// <summary>
        /// xUnit makes a new instance for each test, so these fields give every test an untouched
        /// site and blank surface.
        /// </summary>
        private readonly Worksite _site = ViewSite.Build();
        private readonly ProfileViewPointConverter _converter;
        private readonly ProfileViewManager _manager;
        private readonly SKSurface _surface = SKSurface.Create(new SKImageInfo(W, H));

        public ProfileViewTests()
        {
            // The converter and manager share the same site and metric settings, with a scale of
            // 1.
            _converter = new ProfileViewPointConverter(new SKSize(W, H), 1, _site, Metric);
            _manager = new ProfileViewManager(1, _converter, _site, Metric);
        }

        private ModelTarget Target => _site.SelectedBore.TargetPoints[0];

        private void Draw() => _manager.DrawBore(new SKSize(W, H), _surface.Canvas);

        /// <summary>
        /// Copies the whole surface into a new bitmap on each call, then reads one pixel with the
        /// coordinates truncated to int.
        /// </summary>
        private SKColor Pixel(SKPoint p)
        {
            using var bitmap = new SKBitmap(W, H);
            _surface.ReadPixels(bitmap.Info, bitmap.GetPixels(), bitmap.RowBytes, 0, 0);
            return bitmap.GetPixel((int)p.X, (int)p.Y);
        }

        [Fact]
        public void DrawBore_PaintsBoreLineAndTarget_TapSelectsTargetAndRedrawsItYellow()
        {
            Draw();
            var rods = _site.SelectedBore.GetRodByRodPlan().ToList();
            // A rod a quarter of the way along the rod plan lies on the drawn bore line.
            var onBore = _converter.ToSkPoint(rods[rods.Count / 4]);
            var targetAt = _converter.ToSkPoint(Target);
            Assert.NotEqual(SKColors.White, Pixel(onBore));
            // The pixel near the bottom row, below the bore, stays white.
            Assert.Equal(SKColors.White, Pixel(new SKPoint(onBore.X, H - 2)));
            // The target marker is drawn black 10 px above the target's point.
            Assert.Equal(SKColors.Black, Pixel(new SKPoint(targetAt.X, targetAt.Y - 10)));

            // Tapping selects the target, and the next Draw paints it in SelectedYellow.
            var item = _manager.Tap(targetAt.X, targetAt.Y);
            Draw();

            Assert.IsType<Galrinor.BoreAssist.ProfileView.TargetPoint>(item);
            Assert.Same(Target, item.GetBoreItemParent());
            Assert.Equal(ProfileViewStyles.SelectedYellow, Pixel(new SKPoint(targetAt.X, targetAt.Y - 10)));
        }

        [Fact]
        public void OnDrag_PastThreshold_MovesTargetToDraggedBorePoint()
        {
            Draw();
            var from = _converter.ToSkPoint(Target);
            var to = new SKPoint(from.X + 40, from.Y + 10);
            // The expected model point comes from the converter's inverse mapping of the drop
            // point.
            var expected = _converter.ToBorePathPoint(to);

            // The first OnDrag on the target grabs it. The second, 40 px away, is past the
            // threshold and moves it.
            Assert.True(_manager.OnDrag(from));
            Assert.True(_manager.OnDrag(to));
            _manager.OnDragRelease();

            Assert.Equal(expected.X, Target.X, 6);
            Assert.Equal(expected.Y, Target.Y, 6);
            // Releasing the drag clears DragDetails.
            Assert.Null(_manager.DragDetails);
        }

        [Fact]
        public void OnDrag_IgnoresJitterUnderThreshold_ClampsTargetToGround_AndMissesEmptyGround()
        {
            Draw();
            var from = _converter.ToSkPoint(Target);
            // y 2 is near the top of the view, where there is no item to grab, so OnDrag returns
            // false.
            Assert.False(_manager.OnDrag(new SKPoint(from.X, 2)));

            _manager.OnDrag(from);
            // A 5 px move is under the drag threshold, so X stays 30.
            _manager.OnDrag(new SKPoint(from.X + 5, from.Y));
            Assert.Equal(30, Target.X);

            // The drop point is above the ground, so on release the target's Y is clamped to the
            // ground height at its new X.
            _manager.OnDrag(new SKPoint(from.X + 30, 2));
            _manager.OnDragRelease();
            Assert.Equal(_site.SelectedBore.GetTopographyHeight(Target.X), Target.Y, 6);
        }

        [Fact]
        public void Tap_ReturnsItemOfKindUnderPoint_OrNullOnEmptyGround()
        {
            Draw();
            var bore = _site.SelectedBore;
            var utility = _site.Utilities[0];
            var obstacle = _site.Obstacles[0];
            // Maps a model point to the screen, taps there and returns the model object behind the
            // view item, or null on a miss.
            object TapAt(Point3D p) { var s = _converter.ToSkPoint(p); return _manager.Tap(s.X, s.Y)?.GetBoreItemParent(); }

            Assert.Same(utility, TapAt(utility.ClosestIntersection(new Point3D { X = 20 }, bore)));
            Assert.Same(obstacle, TapAt(obstacle.CenterPointOn(bore)));
            Assert.Same(bore.TopographyPoints.Last(), TapAt(bore.TopographyPoints.Last().RelativeBorePoint));
            // The top middle of the view is empty ground, so the tap returns null.
            Assert.Null(_manager.Tap(W / 2, 2));
        }

        [Fact]
        public void Zoom_KeepsBorePointUnderPinch_AndPanThenShiftsView()
        {
            Draw();
            // Records the bore X under screen x 200, which Zoom must keep in place.
            var underPinch = _manager.ToBorePathPoint(new SKPoint(200, 0)).X;
            var metre = _converter.ConvertLengthX(1);

            // Zooming by 2 about x 200 doubles the pixels per metre.
            _manager.Zoom(2, 200);
            Assert.Equal(2 * metre, _converter.ConvertLengthX(1), 4);
            Assert.Equal(underPinch, _manager.ToBorePathPoint(new SKPoint(200, 0)).X, 4);

            var zero = _converter.ZeroPoint().X;
            // Zoomed in, the bore no longer fits the view, so Pan moves the zero point by the full
            // 30 px.
            _manager.Pan(30);
            Assert.Equal(zero + 30, _converter.ZeroPoint().X, 4);
        }

        [Fact]
        public void PanAndZoomOut_AreIgnoredWhileWholeBoreFits()
        {
            Draw();
            var zero = _converter.ZeroPoint().X;
            var metre = _converter.ConvertLengthX(1);

            // At the starting scale the whole bore fits, so both pans and the zoom out by 0.5
            // leave the zero point and scale unchanged.
            _manager.Pan(30);
            _manager.Pan(-30);
            _manager.Zoom(0.5f, 200);

            Assert.Equal(zero, _converter.ZeroPoint().X, 4);
            Assert.Equal(metre, _converter.ConvertLengthX(1), 4);
        }
    }
}
