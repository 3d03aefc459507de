// Stands in for the Esri ArcGIS Runtime map library (Esri.ArcGISRuntime.Geometry: spatial
// references, points, envelopes, polylines, polygons, segments, PolygonBuilder and the projection
// between WGS84 and Web Mercator in GeometryEngine).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Esri.ArcGISRuntime.Geometry
{
    public class SpatialReference
    {
        public SpatialReference(int wkid)
        {
            Wkid = wkid;
        }

        public int Wkid { get; }

        // Latitude/longitude in degrees: WGS84, and NAD83 (taken as WGS84, see GeometryEngine).
        internal bool IsGeographic => Wkid == 4326 || Wkid == 4269;
        internal bool IsWebMercator => Wkid == 3857;
    }

    public static class SpatialReferences
    {
        public static SpatialReference Wgs84 { get; } = new SpatialReference(4326);
        public static SpatialReference WebMercator { get; } = new SpatialReference(3857);
    }

    public abstract class Geometry
    {
        private protected Geometry(SpatialReference spatialReference)
        {
            SpatialReference = spatialReference;
        }

        public SpatialReference SpatialReference { get; }

        public abstract Envelope Extent { get; }

        // Same shape with every vertex passed through convert, tagged with the given reference.
        internal abstract Geometry Transform(Func<MapPoint, MapPoint> convert, SpatialReference spatialReference);
    }

    /// <summary>
    /// Only X and Y are held here, whereas the library's MapPoint can also carry Z and M values.
    /// </summary>
    public class MapPoint : Geometry
    {
        public MapPoint(double x, double y) : this(x, y, null)
        {
        }

        public MapPoint(double x, double y, SpatialReference spatialReference) : base(spatialReference)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }

        public override Envelope Extent => new Envelope(X, Y, X, Y, SpatialReference);

        internal override Geometry Transform(Func<MapPoint, MapPoint> convert, SpatialReference spatialReference) => convert(this);
    }

    public class Envelope : Geometry
    {
        /// <summary>Any two opposite corners; they are sorted into min and max.</summary>
        public Envelope(double x1, double y1, double x2, double y2, SpatialReference spatialReference) : base(spatialReference)
        {
            XMin = Math.Min(x1, x2);
            XMax = Math.Max(x1, x2);
            YMin = Math.Min(y1, y2);
            YMax = Math.Max(y1, y2);
        }

        public Envelope(MapPoint corner1, MapPoint corner2)
            : this(corner1.X, corner1.Y, corner2.X, corner2.Y, corner1.SpatialReference ?? corner2.SpatialReference)
        {
        }

        public double XMin { get; }
        public double YMin { get; }
        public double XMax { get; }
        public double YMax { get; }

        public override Envelope Extent => this;

        // An empty envelope (NaN corners) gives a NaN centre.
        public MapPoint GetCenter() => new MapPoint((XMin + XMax) / 2, (YMin + YMax) / 2, SpatialReference);

        internal override Geometry Transform(Func<MapPoint, MapPoint> convert, SpatialReference spatialReference) =>
            new Envelope(convert(new MapPoint(XMin, YMin, SpatialReference)), convert(new MapPoint(XMax, YMax, SpatialReference)));
    }

    public abstract class Segment
    {
        private protected Segment(MapPoint startPoint, MapPoint endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }

        public MapPoint StartPoint { get; }
        public MapPoint EndPoint { get; }
    }

    public class LineSegment : Segment
    {
        public LineSegment(MapPoint startPoint, MapPoint endPoint) : base(startPoint, endPoint)
        {
        }
    }

    /// <summary>One part's vertices, in order, each tagged with the geometry's reference.</summary>
    public sealed class ReadOnlyPart
    {
        internal ReadOnlyPart(IEnumerable<MapPoint> points, SpatialReference spatialReference)
        {
            Points = points.Select(p => new MapPoint(p.X, p.Y, spatialReference)).ToList().AsReadOnly();
        }

        public IReadOnlyList<MapPoint> Points { get; }
    }

    public sealed class ReadOnlyPartCollection : ReadOnlyCollection<ReadOnlyPart>
    {
        internal ReadOnlyPartCollection(IList<ReadOnlyPart> parts) : base(parts)
        {
        }
    }

    public abstract class Multipart : Geometry
    {
        // Without a reference the first vertex that has one gives it; empty parts are dropped.
        private protected Multipart(List<List<MapPoint>> parts, SpatialReference spatialReference)
            : base(spatialReference ?? parts.SelectMany(p => p).Select(p => p.SpatialReference).FirstOrDefault(s => s != null))
        {
            Parts = new ReadOnlyPartCollection(parts.Where(p => p.Count > 0).Select(p => new ReadOnlyPart(p, SpatialReference)).ToList());
        }

        public ReadOnlyPartCollection Parts { get; }

        public override Envelope Extent
        {
            get
            {
                var points = Parts.SelectMany(p => p.Points).ToList();
                if (points.Count == 0)
                    return new Envelope(double.NaN, double.NaN, double.NaN, double.NaN, SpatialReference);
                return new Envelope(points.Min(p => p.X), points.Min(p => p.Y), points.Max(p => p.X), points.Max(p => p.Y), SpatialReference);
            }
        }

        private protected List<List<MapPoint>> ConvertParts(Func<MapPoint, MapPoint> convert) =>
            Parts.Select(part => part.Points.Select(convert).ToList()).ToList();
    }

    public class Polyline : Multipart
    {
        public Polyline(IEnumerable<MapPoint> points) : base(new List<List<MapPoint>> { points.ToList() }, null)
        {
        }

        /// <summary>One part through the segments in order; a segment that does not start where the
        /// previous one ended is joined to it.</summary>
        public Polyline(IEnumerable<Segment> segments, SpatialReference spatialReference)
            : base(new List<List<MapPoint>> { SegmentPoints(segments) }, spatialReference)
        {
        }

        private Polyline(List<List<MapPoint>> parts, SpatialReference spatialReference) : base(parts, spatialReference)
        {
        }

        private static List<MapPoint> SegmentPoints(IEnumerable<Segment> segments)
        {
            var points = new List<MapPoint>();
            foreach (var segment in segments)
            {
                var last = points.Count > 0 ? points[points.Count - 1] : null;
                if (last == null || last.X != segment.StartPoint.X || last.Y != segment.StartPoint.Y)
                    points.Add(segment.StartPoint);
                points.Add(segment.EndPoint);
            }
            return points;
        }

        internal override Geometry Transform(Func<MapPoint, MapPoint> convert, SpatialReference spatialReference) =>
            new Polyline(ConvertParts(convert), spatialReference);
    }

    public class Polygon : Multipart
    {
        public Polygon(IEnumerable<MapPoint> points) : this(points, null)
        {
        }

        /// <summary>The vertices are kept as given; no closing vertex is added.</summary>
        public Polygon(IEnumerable<MapPoint> points, SpatialReference spatialReference)
            : base(new List<List<MapPoint>> { points.ToList() }, spatialReference)
        {
        }

        private Polygon(List<List<MapPoint>> parts, SpatialReference spatialReference) : base(parts, spatialReference)
        {
        }

        internal override Geometry Transform(Func<MapPoint, MapPoint> convert, SpatialReference spatialReference) =>
            new Polygon(ConvertParts(convert), spatialReference);
    }

    public class PolygonBuilder
    {
        private readonly List<MapPoint> _points;
        private readonly SpatialReference _spatialReference;

        public PolygonBuilder(IEnumerable<MapPoint> points, SpatialReference spatialReference)
        {
            _points = points.ToList();
            _spatialReference = spatialReference;
        }

        public Polygon ToGeometry() => new Polygon(_points, _spatialReference);
    }

    /// <summary>
    /// Only Project is given here, out of the many operations of the library's GeometryEngine.
    /// </summary>
    public static class GeometryEngine
    {
        // Spherical Web Mercator: the sphere has the WGS84 semi-major axis, and latitudes are
        // clipped where the square map ends.
        private const double Radius = 6378137.0;
        private const double MaxLatitude = 85.0511287798066;

        /// <summary>
        /// Projects between WGS84 (4326) and Web Mercator (3857). A geometry without a spatial
        /// reference is not projected: its coordinates come back tagged with the output reference.
        /// NAD83 (4269) is treated as WGS84; the datum shift of about a metre is not applied.
        /// </summary>
        public static Geometry Project(Geometry geometry, SpatialReference outputSpatialReference)
        {
            if (geometry == null)
                throw new ArgumentNullException(nameof(geometry));
            if (outputSpatialReference == null)
                throw new ArgumentNullException(nameof(outputSpatialReference));

            var input = geometry.SpatialReference;
            if (input != null && input.Wkid == outputSpatialReference.Wkid)
                return geometry;

            Func<double, double, MapPoint> convert;
            // Only the WGS84 and NAD83 to Web Mercator pairs, and their reverse, are projected
            // here, and any other pair of references throws NotSupportedException, whereas the
            // library's GeometryEngine.Project converts between most spatial references.
            if (input == null || (input.IsGeographic && outputSpatialReference.IsGeographic))
                convert = (x, y) => new MapPoint(x, y, outputSpatialReference);
            else if (input.IsGeographic && outputSpatialReference.IsWebMercator)
                convert = (lon, lat) => ToWebMercator(lon, lat, outputSpatialReference);
            else if (input.IsWebMercator && outputSpatialReference.IsGeographic)
                convert = (x, y) => ToGeographic(x, y, outputSpatialReference);
            else
                throw new NotSupportedException($"Projection from wkid {input.Wkid} to wkid {outputSpatialReference.Wkid} is not supported.");

            return geometry.Transform(p => convert(p.X, p.Y), outputSpatialReference);
        }

        private static MapPoint ToWebMercator(double longitude, double latitude, SpatialReference spatialReference)
        {
            double lat = Math.Max(-MaxLatitude, Math.Min(MaxLatitude, latitude)) * Math.PI / 180;
            double x = Radius * longitude * Math.PI / 180;
            double y = Radius * Math.Log(Math.Tan(Math.PI / 4 + lat / 2));
            return new MapPoint(x, y, spatialReference);
        }

        private static MapPoint ToGeographic(double x, double y, SpatialReference spatialReference)
        {
            double longitude = x / Radius * 180 / Math.PI;
            double latitude = (2 * Math.Atan(Math.Exp(y / Radius)) - Math.PI / 2) * 180 / Math.PI;
            return new MapPoint(longitude, latitude, spatialReference);
        }
    }
}
