// Stands in for the Esri ArcGIS Runtime map library (Esri.ArcGISRuntime.Mapping: map, basemap and
// viewpoint; Esri.ArcGISRuntime.Data: the identify result). They hold their values; no map data
// is loaded.
using System.Collections.Generic;
using System.Linq;
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.UI;
using GeometryBase = Esri.ArcGISRuntime.Geometry.Geometry;

namespace Esri.ArcGISRuntime.Mapping
{
    public class Basemap
    {
        private Basemap()
        {
        }

        // Imagery with labels; the stand-in loads no tiles.
        public static Basemap CreateImageryWithLabelsVector() => new Basemap();
    }

    public class Map
    {
        public Map(Basemap basemap)
        {
            Basemap = basemap;
        }

        public Basemap Basemap { get; }
    }

    public enum ViewpointType
    {
        CenterAndScale,
        BoundingGeometry
    }

    public class Viewpoint
    {
        public Viewpoint(MapPoint center, double scale, double rotation)
        {
            TargetGeometry = center;
            TargetScale = scale;
            Rotation = rotation;
        }

        /// <summary>A viewpoint on an area; its scale is not known (NaN).</summary>
        public Viewpoint(GeometryBase targetExtent, double rotation)
        {
            TargetGeometry = targetExtent;
            TargetScale = double.NaN;
            Rotation = rotation;
        }

        public GeometryBase TargetGeometry { get; }
        public double TargetScale { get; }
        public double Rotation { get; }
    }
}

namespace Esri.ArcGISRuntime.Data
{
    public sealed class IdentifyGraphicsOverlayResult
    {
        public IdentifyGraphicsOverlayResult(IEnumerable<Graphic> graphics)
        {
            Graphics = graphics.ToList().AsReadOnly();
        }

        public IReadOnlyList<Graphic> Graphics { get; }
    }
}
