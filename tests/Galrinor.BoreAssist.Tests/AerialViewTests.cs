/*
 * Exercises the aerial map editor against in-memory fakes. A worksite from ViewSite.Build is drawn
 * into an AerialViewOverlayService by AerialViewManager, drawn graphics are converted back to
 * model items, and the touch states (base, edit wheel, scale, rotate) are driven through
 * Press/Move/Release. The test class is also the state factory, so every state it builds shares
 * the same fakes, site and manager, and a transition is checked by the type of the returned state.
 * FakeFiles counts saves and FakeMap records pan, sketch and hit state, so each test asserts on
 * side effects instead of UI. The last tests check rectangle, circle and tie-down geometry
 * directly on the models.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.UI;
using Galrinor.BoreAssist.AerialView;
using Galrinor.BoreAssist.AerialView.Interfaces;
using Galrinor.BoreAssist.AerialView.Models;
using Galrinor.BoreAssist.AerialView.Services;
using Galrinor.BoreAssist.AerialView.StateManagers;
using Galrinor.BoreAssist.dorrovan;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.Services;
using Xunit;
using C = Galrinor.BoreAssist.AerialView.AerialViewGraphicConverter;

namespace Galrinor.BoreAssist.Tests
{
    // Minimal app-side fakes: the map view is a plain transform of 1e-6 degree per screen unit.
    internal class FakeMap : IMapViewWrapper
    {
        /// <summary>
        /// Geographic anchor for ToMapPoint. The test constructor sets it to the bore start, so
        /// screen (0,0) maps to that location.
        /// </summary>
        public Location Origin;
        /// <summary>
        /// NamedGraphic returns this graphic for any screen point. Null stands for a press on empty
        /// map.
        /// </summary>
        public Graphic Hit;
        public bool PanEnabled = true, SketchStopped;
        /// <summary>
        /// StartRotationSketchEditor stores the handler here, so a test can raise a sketch geometry
        /// change itself.
        /// </summary>
        public EventHandler<GeometryChangedEventArgs> Rotated;
        /// <summary>
        /// Keeps the handler and returns the graphic's own geometry as the starting sketch.
        /// </summary>
        public Task<Geometry> StartRotationSketchEditor(Graphic g, EventHandler<GeometryChangedEventArgs> h) { Rotated = h; return Task.FromResult(g.Geometry); }
        public void StopSketchEditor() => SketchStopped = true;
        public void DisablePan() => PanEnabled = false;
        public void EnablePan() => PanEnabled = true;
        public Task<bool> SetViewpointGeometryAsync(Geometry geometry) => Task.FromResult(true);
        public Task<Graphic> NamedGraphic(Point2D position) => Task.FromResult(Hit);
        /// <summary>
        /// Each screen unit is 1e-6 degree: screen X moves east and screen Y moves south. A
        /// 250-unit horizontal drag therefore shifts longitude by 250e-6 degrees.
        /// </summary>
        public MapPoint ToMapPoint(Point2D p) => new MapPoint(Origin.Longitude + p.X * 1e-6, Origin.Latitude - p.Y * 1e-6, SpatialReferences.Wgs84);
        public Point2D ToScreenPoint(MapPoint mapPoint) => throw new NotImplementedException();
    }

    /// <summary>
    /// Used as both the edit wheel and the add wheel. It records visibility, centre and the shown
    /// selection, and keeps only the delete handler.
    /// </summary>
    internal class FakeWheel : IEditFab
    {
        public bool IsVisible { get; set; }
        public bool EventsPopulated => Delete != null;
        public Point2D Centre;
        public IAerialSelectable Selected;
        public EventHandler<SelectableEventArgs> Delete;
        public void ShowWheel() => IsVisible = true;
        public void HideWheel() => IsVisible = false;
        public void CenterWheelOnPoint(Point2D point) => Centre = point;
        /// <summary>
        /// Only the delete handler is kept, so a test can invoke it directly. Edit, rotate and
        /// scale handlers are discarded.
        /// </summary>
        public void AddOnSelectedDelete(EventHandler<SelectableEventArgs> h) => Delete = h;
        public void AddOnSelectedEdit(EventHandler<SelectableEventArgs> h) { }
        public void AddOnSelectedRotate(EventHandler<SelectableEventArgs> h) { }
        public void AddOnSelectedScale(EventHandler<SelectableEventArgs> h) { }
        public void ShowEditWheel(Graphic graphic, IAerialSelectable selectable) { Selected = selectable; IsVisible = true; }
    }

    internal class FakeFiles : IBoreFileService
    {
        /// <summary>
        /// Number of save calls. Tests assert it to tell which gestures persist the worksite.
        /// </summary>
        public int Writes;
        public Task<string> WriteWorksiteToFile(Worksite worksite) { Writes++; return Task.FromResult(""); }
    }

    /// <summary>
    /// Implementing the factory makes every state built during a test use this instance's fakes.
    /// Factory methods that no test reaches throw NotImplementedException.
    /// </summary>
    public class AerialViewTests : IAerialMapStateManagerFactory
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so the site, overlays and counters start
        /// fresh every time.
        /// </summary>
        private readonly Worksite _site = ViewSite.Build();
        private readonly AerialViewOverlayService _overlays = new AerialViewOverlayService(new RigConfiguration { DistanceUnitType = RigConfigurationEnums.DistanceUnitType.Metric });
        private readonly AerialViewManager _manager;
        private readonly FakeMap _map = new FakeMap();
        private readonly FakeWheel _edit = new FakeWheel(), _add = new FakeWheel();
        private readonly FakeFiles _files = new FakeFiles();
        /// <summary>
        /// The drags below move 200 or 250 screen units and taps move none.
        /// </summary>
        private readonly AerialTouchThresholds _thresholds = new AerialTouchThresholds { Drag = 200, ObstacleRotate = 150, Tap = 1 };
        private readonly CoordinateService _cs = new CoordinateService();

        /// <summary>
        /// Draws the worksite once so the overlays hold graphics before any test looks them up.
        /// Anchoring the map at the bore start makes screen points offsets from it.
        /// </summary>
        public AerialViewTests()
        {
            _manager = new AerialViewManager(_site, _overlays, _cs);
            _map.Origin = _site.SelectedBore.StartLocation;
            _manager.DrawWorksite();
        }

        // The factory side of the app, as the app's AerialViewStateManagerFactory builds states.
        public IAerialMapStateManager BaseMapAerialStateManager() => new BaseMapAerialStateManager(_map, _manager, _site, _edit, _add, _files, _thresholds, this);
        /// <summary>
        /// Builds the edit wheel state on the shared edit fake, site, manager and file counter.
        /// </summary>
        public AerialEditWheelState OpenEditFabState(Graphic graphic, Point2D point) => new AerialEditWheelState(graphic, point, _site, _manager, _edit, s => { }, null, _files, this);
        public IAerialMapStateManager RotatingObstacleStateManager(Graphic graphic) => throw new NotImplementedException();
        public IAerialMapStateManager ScaleObjectStateManager(AerialObstacle obstacle) => throw new NotImplementedException();
        public IAerialMapStateManager AddUtilityStateManager(Point2D startPoint, Action reset) => throw new NotImplementedException();
        public IAerialMapStateManager AddTargetStateManager(Point2D targetPoint, Action reset) => throw new NotImplementedException();
        public IAerialMapStateManager AddMetaDataStateManager(IToastDisplay toastDisplay, WorksiteMetadataType type) => throw new NotImplementedException();

        /// <summary>
        /// Finds the first graphic whose Name attribute matches. First throws when none does, which
        /// fails the test.
        /// </summary>
        private static Graphic Named(GraphicsOverlay overlay, string name) => overlay.Graphics.First(g => (string)g.Attributes["Name"] == name);

        [Fact]
        public void DrawWorksite_AddsGraphicsPerItemToEachOverlay_AndRedrawReplacesThem()
        {
            // Adds one annotation and one pinpoint, then draws a second time. The counts asserted
            // below show that the redraw replaced the graphics rather than appending to them.
            _site.Annotations.Add(new Annotation { Text = "gate", Location = _site.SelectedBore.EndLocation });
            _site.Pinpoints.Add(new Pinpoint { Title = "pit", Location = _site.SelectedBore.EndLocation });
            _manager.DrawWorksite();
            var bore = _site.SelectedBore;
            // Collisions are counted into the bore path overlay's expected total: one graphic per
            // pair of consecutive rod points, plus one per collision.
            var collisions = DORROVANHelper.HazardCollisions(_site).Count;

            var o = _overlays;
            // Expected counts follow the overlay order of the second array. For example, the
            // utility overlay holds 3 graphics and the scale handle overlay 4.
            Assert.Equal(new[] { bore.GetRodByRodPlan().Count() - 1 + collisions, 2, 1, 1, 3, 1, 4, 3, 1, 1 },
                new[] { o.BorePathOverlay, o.StartEndOverlay, o.CenterlineOverlay, o.TargetOverlay, o.UtilityOverlay, o.ObstacleOverlay,
                    o.ScaleHandleOverlay, o.TieDownOverlay, o.AnnotationOverlay, o.PinpointOverlay }.Select(x => x.Graphics.Count));
            // The first vertex of the first bore path polyline must lie within 1e-3 of the bore's
            // start location.
            var entry = ((Polyline)o.BorePathOverlay.Graphics[0].Geometry).Parts[0].Points[0];
            Assert.True(_cs.GetDistanceBetweenPoints(bore.StartLocation, new Location(entry)) < 1e-3);
            // Target graphics carry the target's Id as a string attribute.
            Assert.Equal(bore.TargetPoints[0].Id.ToString(), o.TargetOverlay.Graphics[0].Attributes["Id"]);
        }

        [Fact]
        public void GraphicConverter_MapsDrawnGraphicsBackToTheirModelItems()
        {
            var utility = _site.Utilities[0];
            var tieDown = _site.TieDowns[0];
            var obstacle = _site.Obstacles[0];

            // Assert.Same requires each conversion to return the worksite's own model instance, so
            // edits made through the wrapper reach the worksite.
            Assert.Same(obstacle, ((AerialObstacle)C.ConvertToAerialSelectable(_site, Named(_overlays.ObstacleOverlay, "Obstacle"))).Obstacle);
            Assert.Same(_site.SelectedBore.TargetPoints[0], ((AerialTarget)C.ConvertToAerialSelectable(_site, _overlays.TargetOverlay.Graphics[0])).Target);
            Assert.Same(utility.Points[1], ((AerialUtilityPoint)C.ConvertToAerialSelectable(_site, _overlays.UtilityOverlay.Graphics[2])).UtilityPoint);
            Assert.Same(tieDown.EndLocation, ((AerialTieDownPoint)C.ConvertToAerialSelectable(_site, Named(_overlays.TieDownOverlay, "TieDownEnd"))).TieDownPoint);
            // Whole-line and whole-tie-down graphics resolve through the movable conversion.
            // Vertex and end graphics resolve through the selectable one.
            Assert.Same(utility, ((AerialUtility)C.ConvertToAerialMovable(_site, Named(_overlays.UtilityOverlay, "UtilityLine"))).Utility);
            Assert.Same(tieDown, ((AerialTieDown)C.ConvertToAerialMovable(_site, Named(_overlays.TieDownOverlay, "TieDown"))).TieDown);
            Assert.Same(obstacle, ((AerialScaleHandle)C.ConvertToAerialScalable(_site, _overlays.ScaleHandleOverlay.Graphics[1])).Obstacle);
        }

        [Fact]
        public void GraphicConverter_ReturnsNullForUnnamedVertexOrUnknownGraphics()
        {
            // This graphic has a real obstacle Id but no Name attribute, and it must not resolve.
            var unnamed = new Graphic(new MapPoint(0, 0), null);
            unnamed.Attributes["Id"] = _site.Obstacles[0].Id;
            // This graphic looks like a handle with a Bearing, but its Id matches no obstacle, so
            // no scalable may come back.
            var strayHandle = new Graphic(new MapPoint(0, 0), null);
            strayHandle.Attributes["Id"] = "gone";
            strayHandle.Attributes["Bearing"] = 90d;

            Assert.Null(C.ConvertToAerialSelectable(_site, unnamed));
            // A utility vertex does not convert to a movable, so the movable conversion returns
            // null.
            Assert.Null(C.ConvertToAerialMovable(_site, Named(_overlays.UtilityOverlay, "UtilityVertex")));
            Assert.Null(C.ConvertToAerialScalable(_site, strayHandle));
        }

        [Fact]
        public async Task PressMoveRelease_OnUtilityLine_DragsUtilitySavesAndRedraws()
        {
            var utility = _site.Utilities[0];
            var before = utility.Points.Select(p => p.Location.Longitude).ToList();
            // Every press in this test hits the utility line graphic.
            _map.Hit = Named(_overlays.UtilityOverlay, "UtilityLine");
            var state = BaseMapAerialStateManager();

            // Pressing on the line turns map pan off, so the drag moves the item instead of the
            // map.
            await state.Press(new Point2D(100, 100));
            Assert.False(_map.PanEnabled);
            // Under FakeMap's transform, a 250-unit move east is 250e-6 degrees of longitude.
            await state.Move(new Point2D(350, 100));
            var next = await state.Release(new Point2D(350, 100));

            // Releasing after a drag keeps the same state instance, turns pan back on and saves
            // once.
            Assert.Same(state, next);
            Assert.True(_map.PanEnabled);
            Assert.Equal(1, _files.Writes);
            // Every point shifts by the same longitude to 9 digits, so the whole line moves
            // rigidly.
            for (var i = 0; i < before.Count; i++)
                Assert.Equal(before[i] + 250e-6, utility.Points[i].Location.Longitude, 9);
            // The redrawn vertex graphic sits at the moved first point, which shows the overlays
            // were rebuilt from the model.
            Assert.Equal(utility.Points[0].Location.Longitude, ((MapPoint)Named(_overlays.UtilityOverlay, "UtilityVertex").Geometry).X, 9);
        }

        [Fact]
        public async Task Tap_OpensEditWheelOnGraphic_FirstEmptyTapOnlyClosesIt_NextOpensAddWheel()
        {
            var state = BaseMapAerialStateManager();
            // A tap is a press and a release at one point with the given hit graphic. The returned
            // state is ignored, so every tap goes to the first state.
            async Task Tap(Graphic g, Point2D p) { _map.Hit = g; await state.Press(p); await state.Release(p); }

            // Tapping the obstacle shows the edit wheel for it, centred on the tap point.
            await Tap(_overlays.ObstacleOverlay.Graphics[0], new Point2D(5, 6));
            Assert.Same(_site.Obstacles[0], ((AerialObstacle)_edit.Selected).Obstacle);
            Assert.Equal(new Point2D(5, 6), _edit.Centre);
            // While a wheel is open, an empty tap only closes it.
            await Tap(null, new Point2D(7, 8));
            Assert.False(_edit.IsVisible || _add.IsVisible);
            // A second empty tap, with nothing open, opens the add wheel at the tap point.
            await Tap(null, new Point2D(7, 8));
            Assert.True(_add.IsVisible);
            Assert.Equal(new Point2D(7, 8), _add.Centre);
            // Taps alone never save.
            Assert.Equal(0, _files.Writes);
        }

        [Fact]
        public async Task EditWheelDelete_RemovesSelectedItem_SavesAndRedraws()
        {
            var state = BaseMapAerialStateManager();
            _map.Hit = _overlays.ObstacleOverlay.Graphics[0];
            await state.Press(new Point2D(1, 1));
            await state.Release(new Point2D(1, 1));

            // Raises the delete handler the edit wheel captured, as if its delete action were
            // chosen.
            _edit.Delete(_edit, new SelectableEventArgs { AerialSelectable = _edit.Selected });

            // The obstacle leaves both the model and its overlay, one save follows and the wheel
            // hides.
            Assert.Empty(_site.Obstacles);
            Assert.Empty(_overlays.ObstacleOverlay.Graphics);
            Assert.Equal(1, _files.Writes);
            Assert.False(_edit.IsVisible);
        }

        [Fact]
        public async Task ScaleState_DragOnEastHandleWidensObstacle_ReleaseElsewhereReturnsToBase()
        {
            var obstacle = _site.Obstacles[0];
            var width = obstacle.Width;
            // Built directly because the factory's ScaleObjectStateManager throws. Creating the
            // state makes every scale handle visible.
            var state = new ScaleObjectStateManager(new AerialObstacle(obstacle, _site), _map, _manager, _site, _edit, _add, _files, _thresholds, this);
            Assert.All(_overlays.ScaleHandleOverlay.Graphics, g => Assert.True(g.IsVisible));

            // Dragging handle 1 by 250 units east must widen the obstacle by the ground distance
            // of that drag.
            _map.Hit = _overlays.ScaleHandleOverlay.Graphics[1];
            await state.Press(new Point2D(0, 0));
            await state.Move(new Point2D(250, 0));
            Assert.Same(state, await state.Release(new Point2D(250, 0)));
            // The expected widening goes through the same FakeMap transform and coordinate service
            // as the state, so the same conversion applies to both sides.
            var dragged = _cs.GetDistanceBetweenPoints(new Location(_map.ToMapPoint(new Point2D(0, 0))), new Location(_map.ToMapPoint(new Point2D(250, 0))));
            Assert.Equal(width + dragged, obstacle.Width, 2);
            Assert.All(_overlays.ScaleHandleOverlay.Graphics, g => Assert.True(g.IsVisible));

            // A press and release on empty map leaves scale mode: a base state comes back and
            // every handle hides.
            _map.Hit = null;
            await state.Press(new Point2D(0, 0));
            Assert.IsType<BaseMapAerialStateManager>(await state.Release(new Point2D(0, 0)));
            Assert.All(_overlays.ScaleHandleOverlay.Graphics, g => Assert.False(g.IsVisible));
        }

        [Fact]
        public async Task RotateState_AppliesSketchRotationToObstacle_LongDragStays_ShortReleaseLeaves()
        {
            var obstacle = (RectangleObstacle)_site.Obstacles[0];
            // Built directly because the factory's RotatingObstacleStateManager throws.
            var state = new RotatingObstacleStateManager(_site, _map, _overlays.ObstacleOverlay.Graphics[0], _manager, _files, _thresholds, this);
            // The expected outline is each vertex turned 30 degrees by the obstacle's own method,
            // then projected to Web Mercator before it goes to the handler.
            var turned = obstacle.Vertices.Select(v => obstacle.RotateVertice(v, 30)).ToList();
            var sketch = GeometryEngine.Project(new Polygon(turned.Select(v => v.AsWGS84MapPoint())), SpatialReferences.WebMercator);

            // Firing the captured sketch handler must rotate the obstacle to within 1e-3 per
            // vertex and save once.
            _map.Rotated(_map, new GeometryChangedEventArgs(sketch));

            Assert.Equal(1, _files.Writes);
            for (var i = 0; i < turned.Count; i++)
                Assert.True(_cs.GetDistanceBetweenPoints(turned[i], obstacle.Vertices[i]) < 1e-3);
            // A 200-unit drag keeps rotate mode. A release without movement returns to base and
            // stops the sketch editor.
            await state.Press(new Point2D(0, 0));
            await state.Move(new Point2D(200, 0));
            Assert.Same(state, await state.Release(new Point2D(200, 0)));
            await state.Press(new Point2D(0, 0));
            Assert.IsType<BaseMapAerialStateManager>(await state.Release(new Point2D(0, 0)));
            Assert.True(_map.SketchStopped);
        }

        [Fact]
        public void RectangleScale_MovesOnlyEdgeAtBearing_RotateTurnsOutlineKeepingSize()
        {
            var rect = (RectangleObstacle)_site.Obstacles[0];
            var centre = new Location(rect.Location);

            // Scaling by 2 at bearing 90 moves only the east edge. Width ends at 6 with length 4
            // unchanged, and the centre shifts by half the growth, 1.
            rect.Scale(2, 90);
            Assert.Equal(6, rect.Width, 3);
            Assert.Equal(4, rect.Length, 3);
            Assert.Equal(1, _cs.GetDistanceBetweenPoints(centre, rect.Location), 3);
            Assert.Equal(90, _cs.GetBearingBetweenPoints(rect.Vertices[0], rect.Vertices[1]), 0);

            // Rotating by 90 turns the first edge's bearing from 90 to 180 while width and length
            // stay the same.
            rect.Rotate(90);
            Assert.Equal(6, rect.Width, 3);
            Assert.Equal(4, rect.Length, 3);
            Assert.Equal(180, _cs.GetBearingBetweenPoints(rect.Vertices[0], rect.Vertices[1]), 0);
        }

        [Fact]
        public void CircleScale_ChangesDiameter_NeverBelowOneCentimetre()
        {
            var circle = new CircleObstacle(BoreLocationDefaults.CalrivioFactory()) { Length = 4 };
            // Scale(1, 0) turns diameter 4 into 5. Length and width are read interchangeably here,
            // as one diameter.
            circle.Scale(1, 0);
            Assert.Equal(5, circle.Width);
            // Shrinking by 10 from 5 would go negative, so the diameter stops at 0.01.
            circle.Scale(-10, 0);
            Assert.Equal(0.01, circle.Length);
        }

        [Fact]
        public void TieDownSetDistance_PlacesMissingEndEast_ThenKeepsBearingOfBothEnds()
        {
            var start = BoreLocationDefaults.CalrivioFactory();
            // Only the start is set.
            var tie = new TieDown { StartLocation = new TieDownPoint(start) };

            // With no end, SetDistance succeeds and places the end 25 away at bearing 90.
            Assert.True(tie.SetDistance(25));
            Assert.Equal(25, tie.Distance, 3);
            Assert.Equal(90, _cs.GetBearingBetweenPoints(start, tie.EndLocation), 1);

            // Once both ends exist, the end moves along its current bearing of 45 until the
            // distance is 40.
            tie.EndLocation = new TieDownPoint(_cs.GetLocationAlongBearing(start, 10, 45));
            tie.SetDistance(40);
            Assert.Equal(40, tie.Distance, 3);
            Assert.Equal(45, _cs.GetBearingBetweenPoints(start, tie.EndLocation), 1);
        }

        [Fact]
        public void TieDownSetDistance_RefusesWithoutEnds_PlacesMissingStartWest()
        {
            var empty = new TieDown();
            // With no ends at all, SetDistance returns false and the distance stays 0.
            Assert.False(empty.SetDistance(10));
            Assert.Equal(0, empty.Distance);

            var end = BoreLocationDefaults.CalrivioFactory();
            // Only the end is set. The missing start is placed west of it, so the bearing from
            // start to end is 90.
            var tie = new TieDown { EndLocation = new TieDownPoint(end) };
            tie.SetDistance(10);
            Assert.Equal(10, tie.Distance, 3);
            Assert.Equal(90, _cs.GetBearingBetweenPoints(tie.StartLocation, end), 1);
        }
    }
}
