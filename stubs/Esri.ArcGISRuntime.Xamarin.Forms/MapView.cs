// Stands in for the Esri ArcGIS Runtime map view for Xamarin.Forms
// (Esri.ArcGISRuntime.Xamarin.Forms.MapView). It draws nothing: it holds the map, the graphics
// overlays, the interaction options and the viewpoint, converts between screen and map with one
// plain transform, and identifies graphics near a screen point.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Esri.ArcGISRuntime.Data;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.Mapping;
using Esri.ArcGISRuntime.UI;
using Xamarin.Forms;
using GeometryBase = Esri.ArcGISRuntime.Geometry.Geometry;

namespace Esri.ArcGISRuntime.Xamarin.Forms
{
    /// <summary>
    /// The view shows Web Mercator. Its state is a centre (Web Mercator metres), a scale (1:scale on
    /// a screen of 96 units per inch, so one screen unit covers scale * 0.0254 / 96 map metres) and
    /// a rotation in degrees, counterclockwise, 0..360. Screen units have their origin at the top
    /// left with y down; the view centre is at Width/2, Height/2 (400 x 700 until the view has a
    /// size).
    /// </summary>
    public class MapView : View
    {
        private const double MetresPerScreenUnitAtScaleOne = 0.0254 / 96;
        private const double DefaultWidth = 400;
        private const double DefaultHeight = 700;
        // Until a viewpoint is set the whole width of the Web Mercator world fits the default width.
        private const double WorldWidth = 2 * Math.PI * 6378137.0;

        private MapPoint _center = new MapPoint(0, 0, SpatialReferences.WebMercator);
        private double _scale = WorldWidth / DefaultWidth / MetresPerScreenUnitAtScaleOne;
        private double _rotation;

        public Map Map { get; set; }

        public GraphicsOverlayCollection GraphicsOverlays { get; } = new GraphicsOverlayCollection();

        public MapViewInteractionOptions InteractionOptions { get; set; } = new MapViewInteractionOptions();

        private double ViewWidth => Width > 0 ? Width : WidthRequest > 0 ? WidthRequest : DefaultWidth;
        private double ViewHeight => Height > 0 ? Height : HeightRequest > 0 ? HeightRequest : DefaultHeight;
        private double MetresPerScreenUnit => _scale * MetresPerScreenUnitAtScaleOne;

        /// <summary>Null while the view has no map, as before a real map first draws.</summary>
        public Viewpoint GetCurrentViewpoint(ViewpointType viewpointType)
        {
            if (Map == null)
                return null;
            if (viewpointType == ViewpointType.CenterAndScale)
                return new Viewpoint(_center, _scale, _rotation);

            // The visible area: the envelope of the four screen corners.
            var corners = new[]
            {
                ScreenToLocation(new Point(0, 0)), ScreenToLocation(new Point(ViewWidth, 0)),
                ScreenToLocation(new Point(0, ViewHeight)), ScreenToLocation(new Point(ViewWidth, ViewHeight))
            };
            var extent = new Envelope(corners.Min(c => c.X), corners.Min(c => c.Y), corners.Max(c => c.X), corners.Max(c => c.Y), SpatialReferences.WebMercator);
            return new Viewpoint(extent, _rotation);
        }

        /// <summary>
        /// Centres on the geometry's extent and picks the scale at which that extent, turned by the
        /// current rotation, fits inside the view less the padding on every side. A geometry with no
        /// size (a point) keeps the current scale.
        /// </summary>
        public Task<bool> SetViewpointGeometryAsync(GeometryBase geometry, double padding)
        {
            var extent = ToMap(geometry).Extent;
            if (double.IsNaN(extent.XMin))
                return Task.FromResult(false);
            _center = extent.GetCenter();

            double angle = _rotation * Math.PI / 180;
            double width = extent.XMax - extent.XMin, height = extent.YMax - extent.YMin;
            double screenWidth = Math.Abs(width * Math.Cos(angle)) + Math.Abs(height * Math.Sin(angle));
            double screenHeight = Math.Abs(width * Math.Sin(angle)) + Math.Abs(height * Math.Cos(angle));
            double metresPerUnit = Math.Max(screenWidth / Math.Max(1, ViewWidth - 2 * padding), screenHeight / Math.Max(1, ViewHeight - 2 * padding));
            if (metresPerUnit > 0)
                _scale = metresPerUnit / MetresPerScreenUnitAtScaleOne;
            return Task.FromResult(true);
        }

        public Task<bool> SetViewpointCenterAsync(MapPoint center)
        {
            _center = (MapPoint)ToMap(center);
            return Task.FromResult(true);
        }

        public Task<bool> SetViewpointScaleAsync(double scale)
        {
            _scale = scale;
            return Task.FromResult(true);
        }

        public Task<bool> SetViewpointRotationAsync(double rotation)
        {
            _rotation = (rotation % 360 + 360) % 360;
            return Task.FromResult(true);
        }

        /// <summary>The map location under a screen point, in Web Mercator.</summary>
        public MapPoint ScreenToLocation(Point screenPoint)
        {
            double angle = _rotation * Math.PI / 180;
            double dx = screenPoint.X - ViewWidth / 2, dy = ViewHeight / 2 - screenPoint.Y;
            double mapX = dx * Math.Cos(angle) + dy * Math.Sin(angle);
            double mapY = -dx * Math.Sin(angle) + dy * Math.Cos(angle);
            return new MapPoint(_center.X + mapX * MetresPerScreenUnit, _center.Y + mapY * MetresPerScreenUnit, SpatialReferences.WebMercator);
        }

        /// <summary>The screen point of a location in WGS84 or Web Mercator.</summary>
        public Point LocationToScreen(MapPoint location)
        {
            var point = (MapPoint)ToMap(location);
            double angle = _rotation * Math.PI / 180;
            double mapX = (point.X - _center.X) / MetresPerScreenUnit, mapY = (point.Y - _center.Y) / MetresPerScreenUnit;
            double dx = mapX * Math.Cos(angle) - mapY * Math.Sin(angle);
            double dy = mapX * Math.Sin(angle) + mapY * Math.Cos(angle);
            return new Point(ViewWidth / 2 + dx, ViewHeight / 2 - dy);
        }

        /// <summary>
        /// The visible graphics whose geometry lies within the tolerance (screen units) of the screen
        /// point: one result per overlay that has a hit, top overlay (last in the collection) first,
        /// and in each the top graphics (highest ZIndex, then last added) first, at most
        /// maximumResults of them. There are no popups, so asking for popups only finds nothing.
        /// </summary>
        public Task<IReadOnlyList<IdentifyGraphicsOverlayResult>> IdentifyGraphicsOverlaysAsync(Point screenPoint, double tolerance, bool returnPopupsOnly, long maximumResults)
        {
            var results = new List<IdentifyGraphicsOverlayResult>();
            if (!returnPopupsOnly)
            {
                var location = ScreenToLocation(screenPoint);
                double mapTolerance = tolerance * MetresPerScreenUnit;
                foreach (var overlay in GraphicsOverlays.Reverse())
                {
                    var hits = overlay.Graphics
                        .Select((graphic, index) => new { graphic, index })
                        .Where(g => g.graphic.IsVisible && g.graphic.Geometry != null && Distance(ToMap(g.graphic.Geometry), location) <= mapTolerance)
                        .OrderByDescending(g => g.graphic.ZIndex).ThenByDescending(g => g.index)
                        .Take((int)Math.Min(maximumResults, int.MaxValue))
                        .Select(g => g.graphic)
                        .ToList();
                    if (hits.Count > 0)
                        results.Add(new IdentifyGraphicsOverlayResult(hits));
                }
            }
            return Task.FromResult<IReadOnlyList<IdentifyGraphicsOverlayResult>>(results.AsReadOnly());
        }

        private static GeometryBase ToMap(GeometryBase geometry) => GeometryEngine.Project(geometry, SpatialReferences.WebMercator);

        /// <summary>
        /// Map distance from a point to a geometry: to the point, to the nearest segment of a
        /// polyline, and 0 inside a polygon or envelope, else to the nearest edge.
        /// </summary>
        private static double Distance(GeometryBase geometry, MapPoint p)
        {
            switch (geometry)
            {
                case MapPoint point:
                    return Math.Sqrt((point.X - p.X) * (point.X - p.X) + (point.Y - p.Y) * (point.Y - p.Y));
                case Envelope box:
                    double dx = Math.Max(0, Math.Max(box.XMin - p.X, p.X - box.XMax));
                    double dy = Math.Max(0, Math.Max(box.YMin - p.Y, p.Y - box.YMax));
                    return Math.Sqrt(dx * dx + dy * dy);
                case Multipart multipart:
                    bool closed = multipart is Polygon;
                    bool inside = false;
                    double nearest = double.PositiveInfinity;
                    foreach (var part in multipart.Parts)
                    {
                        var points = part.Points;
                        int count = closed ? points.Count : points.Count - 1;
                        if (points.Count == 1)
                            nearest = Math.Min(nearest, Distance(points[0], p));
                        for (int i = 0; i < count; i++)
                        {
                            var a = points[i];
                            var b = points[(i + 1) % points.Count];
                            nearest = Math.Min(nearest, SegmentDistance(a, b, p));
                            // Even-odd rule: count the edges crossed by a ray from p towards +x.
                            if (closed && (a.Y > p.Y) != (b.Y > p.Y) && p.X < a.X + (p.Y - a.Y) * (b.X - a.X) / (b.Y - a.Y))
                                inside = !inside;
                        }
                    }
                    return inside ? 0 : nearest;
                default:
                    return Distance(geometry.Extent, p);
            }
        }

        private static double SegmentDistance(MapPoint a, MapPoint b, MapPoint p)
        {
            double vx = b.X - a.X, vy = b.Y - a.Y;
            double lengthSquared = vx * vx + vy * vy;
            double t = lengthSquared == 0 ? 0 : Math.Max(0, Math.Min(1, ((p.X - a.X) * vx + (p.Y - a.Y) * vy) / lengthSquared));
            double x = a.X + t * vx - p.X, y = a.Y + t * vy - p.Y;
            return Math.Sqrt(x * x + y * y);
        }
    }
}
