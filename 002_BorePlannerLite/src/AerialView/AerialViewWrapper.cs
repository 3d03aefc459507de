/*
 * Adapts a Xamarin.Forms map view to the aerial view's map interface. It covers screen-to-map
 * conversion, hit-testing named graphics, gesture zoom, rotation and pan, and a rotation editor.
 * All gestures share the asyncViewpointChangeComplete flag, so while one viewpoint change is being
 * awaited, further pinch, rotate and pan events are dropped; PointerDown and Release reset the
 * flag. While a rotation editor is active, PointerDown, PointerMove and Release feed it instead of
 * panning, and Release hands the turned polygon to its handler.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.UI;
using Esri.ArcGISRuntime.Xamarin.Forms;
using Galrinor.BoreAssist.AerialView.Interfaces;
using Galrinor.BoreAssist.AerialView.Models;
using Xamarin.Forms;

namespace BorePlannerLite.AerialView
{
    public class AerialViewWrapper : IMapViewWrapper
    {
        private readonly MapView _mapView;
        private Action _centerMapView;

        public AerialViewWrapper(MapView mapView, Action centerMapView)
        {
            _mapView = mapView;
            _centerMapView = centerMapView;
        }

        /// <summary>
        /// Polls up to ten times, 100 ms apart, because the view may not have a viewpoint yet. This
        /// blocks the calling thread for up to about one second and throws if no viewpoint appears.
        /// </summary>
        private Viewpoint CurrentViewPoint(ViewpointType viewpointType)
        {
            Viewpoint currentViewpoint;
            for (int i = 0; i < 10; i++)
            {
                currentViewpoint = _mapView.GetCurrentViewpoint(viewpointType);
                if (currentViewpoint != null)
                    return currentViewpoint;
                System.Threading.Thread.Sleep(100);
            }

            throw new Exception("Viewpoint not set.");
        }

        public double CurrentRotation => CurrentViewPoint(ViewpointType.CenterAndScale).Rotation;

        /// <summary>
        /// A non-null _sketchGraphic marks a rotation editor as active; PointerDown checks it to
        /// decide between rotating and panning.
        /// </summary>
        private Graphic _sketchGraphic;
        private EventHandler<GeometryChangedEventArgs> _sketchGeometryChanged;
        private TaskCompletionSource<Geometry> _sketchCompleted;
        /// <summary>
        /// Set on press while the editor is active and cleared on release. _sketchPointer stays
        /// null until the finger moves.
        /// </summary>
        private Point2D? _sketchPress;
        private Point2D? _sketchPointer;

        /// <summary>
        /// Rotation editor without a sketch layer: while it runs, a one-finger drag turns the
        /// graphic about the centre of its extent by the angle the finger sweeps around that
        /// centre. At the end of each drag the turned polygon (WGS84) is handed to the handler;
        /// the handler decides whether to keep it. The task ends with the graphic's geometry when
        /// the editor stops.
        /// </summary>
        public Task<Geometry> StartRotationSketchEditor(Graphic editingGraphic, EventHandler<GeometryChangedEventArgs> changedEventHandler)
        {
            // Stopping first completes any earlier editor's task with its graphic's geometry
            // before the fields are replaced.
            StopSketchEditor();
            _sketchGraphic = editingGraphic;
            _sketchGeometryChanged = changedEventHandler;
            _sketchCompleted = new TaskCompletionSource<Geometry>();
            return _sketchCompleted.Task;
        }

        public void StopSketchEditor()
        {
            // TrySetResult does not throw if the task is already complete. The result is null when
            // there is no graphic.
            _sketchCompleted?.TrySetResult(_sketchGraphic?.Geometry);
            _sketchGraphic = null;
            _sketchGeometryChanged = null;
            _sketchCompleted = null;
            _sketchPress = null;
            _sketchPointer = null;
        }

        /// <summary>
        /// Turns every vertex on the screen about the extent's centre, so the turn looks the same
        /// whatever the map's scale and rotation, and reads the vertices back as map points.
        /// </summary>
        private void RotateSketchGraphic(Point2D press, Point2D pointer)
        {
            // Only polygon geometry is turned; for anything else the drag changes nothing.
            if (!(_sketchGraphic?.Geometry is Polygon polygon))
            {
                return;
            }
            var center = ToScreenPoint(polygon.Extent.GetCenter());
            // The angle is in radians and taken on the screen, where y points down. With the
            // centre at (100,100), a press at (200,100) and the finger at (100,200), the angle is
            // π/2, and a vertex at (150,100) moves to (100,150).
            var angle = Math.Atan2(pointer.Y - center.Y, pointer.X - center.X) - Math.Atan2(press.Y - center.Y, press.X - center.X);
            // Only the first part of the polygon is turned and passed on.
            var points = polygon.Parts[0].Points.Select(p =>
            {
                var screen = ToScreenPoint(p);
                double dx = screen.X - center.X, dy = screen.Y - center.Y;
                return ToMapPoint(new Point2D(center.X + dx * Math.Cos(angle) - dy * Math.Sin(angle), center.Y + dx * Math.Sin(angle) + dy * Math.Cos(angle)));
            });
            // The graphic's own geometry is not changed here; only the handler receives the turned
            // polygon.
            _sketchGeometryChanged?.Invoke(this, new GeometryChangedEventArgs(new Polygon(points, SpatialReferences.Wgs84)));
        }

        public void DisablePan()
        {
            _mapView.InteractionOptions.IsPanEnabled = false;
        }

        public void EnablePan()
        {
            _mapView.InteractionOptions.IsPanEnabled = true;
        }

        public async Task<Graphic> NamedGraphic(Point2D position)
        {
            Xamarin.Forms.Point point = new Xamarin.Forms.Point(position.X, position.Y);
            // Uses a 10-unit tolerance, graphics rather than popups only, and at most one graphic
            // per overlay.
            var identifyResults = await _mapView.IdentifyGraphicsOverlaysAsync(point, 10, false, 1);
            if (identifyResults.Any() && identifyResults.First().Graphics.Count > 0)
            {
                // Searches only the first overlay's result. A hit graphic without a "Name"
                // attribute gives null.
                return identifyResults.First().Graphics.FirstOrDefault(g => IsNamedGraphic(g));
            }
            return null;
        }

        private bool IsNamedGraphic(Graphic graphic)
        {
            return graphic.Attributes.Keys.Contains("Name");
        }

        public Task<bool> SetViewpointGeometryAsync(Geometry geometry)
        {
            // The geometry argument is not read; centring is left to the action given at
            // construction.
            _centerMapView.Invoke();
            return Task.FromResult(true);
        }

        public MapPoint ToMapPoint(Point2D point)
        {
            return ToMapPoint(point, SpatialReferences.Wgs84);
        }

        private MapPoint ToMapPoint(Point2D point, SpatialReference spacRef)
        {
            Xamarin.Forms.Point ptScreen = new Xamarin.Forms.Point(point.X, point.Y);
            // The location under the screen point is projected into the requested spatial
            // reference. The cast gives null if the projection is not a point.
            return GeometryEngine.Project(_mapView.ScreenToLocation(ptScreen), spacRef) as MapPoint;
        }

        public Point2D ToScreenPoint(MapPoint mapPoint)
        {
            var point = _mapView.LocationToScreen(mapPoint);
            return new Point2D(point.X, point.Y);
        }

        private double? startScale = null;
        private bool asyncViewpointChangeComplete = true;

        public async void Pinching(double totalScale)
        {
            if (asyncViewpointChangeComplete)
            {
                asyncViewpointChangeComplete = false;
                double currentScale = CurrentViewPoint(ViewpointType.CenterAndScale).TargetScale;
                // The first pinch event records the base scale, and totalScale is cumulative from
                // there. A base of 10000 with totalScale 2 sets the scale to 5000.
                if (startScale == null)
                {
                    startScale = currentScale;
                }

                await _mapView.SetViewpointScaleAsync((startScale.Value / totalScale));
                asyncViewpointChangeComplete = true;
            }
        }

        public void PinchCompleted()
        {
            startScale = null;
        }

        double? startRotation = null;

        public async Task<bool> Rotating(double angleDelta)
        {
            if (asyncViewpointChangeComplete)
            {
                asyncViewpointChangeComplete = false;
                var curRotation = CurrentViewPoint(ViewpointType.CenterAndScale).Rotation;
                if (startRotation == null)
                {
                    startRotation = curRotation;
                }
                // The delta is measured from the gesture's start. A start of 30 with delta 10 sets
                // the rotation to 20.
                await _mapView.SetViewpointRotationAsync(startRotation.Value - angleDelta);
                asyncViewpointChangeComplete = true;
            }
            return true;
        }

        public void RotationComplete()
        {
            startRotation = null;
        }

        private MapPoint origCenter;
        private MapPoint origTouch;

        public async Task PointerDown(Xamarin.Forms.Point center)
        {
            // Resetting the gate lets a new gesture proceed even if the last change left the flag
            // cleared.
            asyncViewpointChangeComplete = true;
            origCenter = null;
            origTouch = null;
            Point2D initial = new Point2D(center.X, center.Y);
            if (_sketchGraphic != null)
            {
                // The rotation editor takes the drag; the map does not pan.
                _sketchPress = initial;
                _sketchPointer = null;
                return;
            }
            Graphic namedGraphic = await NamedGraphic(initial);

            // A press on a named graphic leaves origTouch null, so the following moves do not pan
            // the map.
            if (namedGraphic  != null)
            {
                return;
            }
            else
            {
                var geom = CurrentViewPoint(ViewpointType.BoundingGeometry).TargetGeometry;
                origCenter = geom.Extent.GetCenter();
                // The extent centre keeps the viewpoint geometry's spatial reference, and the
                // touch is taken in Web Mercator.
                origTouch = ToMapPoint(initial, SpatialReferences.WebMercator);
            }
        }

        public async Task PointerMove(Xamarin.Forms.Point totalDistance)
        {
            if (_sketchPress is Point2D press)
            {
                // totalDistance is cumulative from the press, so the pointer position is the press
                // position plus that distance.
                _sketchPointer = new Point2D(press.X + totalDistance.X, press.Y + totalDistance.Y);
                return;
            }
            // origTouch is set only when the press missed every named graphic, so it serves as the
            // "pan allowed" test.
            bool notMovingObstacle = origTouch != null;
            if (asyncViewpointChangeComplete && notMovingObstacle)
            {
                asyncViewpointChangeComplete = false;
                var x = totalDistance.X;
                var y = totalDistance.Y;

                // The map moves against the finger. If the original centre is now at screen
                // (200,300) and the finger has moved (50,0), the view centres on the map point
                // under (150,300).
                var screenCenter = ToScreenPoint(origCenter);
                Point2D newPt = new Point2D(screenCenter.X - x, screenCenter.Y - y);
                var newCenter = ToMapPoint(newPt, SpatialReferences.WebMercator);
                await _mapView.SetViewpointCenterAsync(newCenter);

                asyncViewpointChangeComplete = true;
            }
        }

        public void Release()
        {
            asyncViewpointChangeComplete = true;
            // Rotation is applied only if the finger moved after the press; a tap with no move
            // turns nothing.
            if (_sketchPress is Point2D press && _sketchPointer is Point2D pointer)
            {
                RotateSketchGraphic(press, pointer);
            }
            _sketchPress = null;
            _sketchPointer = null;
        }
    }
}
