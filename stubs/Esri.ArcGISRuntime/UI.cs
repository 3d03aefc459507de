// Stands in for the Esri ArcGIS Runtime map library (Esri.ArcGISRuntime.UI: graphics, graphics
// overlays and their collections, interaction options, the sketch geometry-changed arguments;
// Esri.ArcGISRuntime.UI.Controls). They hold their values; the map view stand-in draws nothing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Esri.ArcGISRuntime.Symbology;
using GeometryBase = Esri.ArcGISRuntime.Geometry.Geometry;

namespace Esri.ArcGISRuntime.UI
{
    public class Graphic
    {
        public Graphic(GeometryBase geometry, Symbol symbol)
        {
            Geometry = geometry;
            Symbol = symbol;
        }

        public GeometryBase Geometry { get; set; }
        public Symbol Symbol { get; set; }
        public int ZIndex { get; set; }
        public bool IsVisible { get; set; } = true;
        public IDictionary<string, object> Attributes { get; } = new Dictionary<string, object>();
    }

    public class GraphicCollection : ObservableCollection<Graphic>
    {
        public void AddRange(IEnumerable<Graphic> graphics)
        {
            foreach (var graphic in graphics)
                Add(graphic);
        }
    }

    public class GraphicsOverlay
    {
        public GraphicCollection Graphics { get; } = new GraphicCollection();
    }

    public class GraphicsOverlayCollection : ObservableCollection<GraphicsOverlay>
    {
        public void AddRange(IEnumerable<GraphicsOverlay> overlays)
        {
            foreach (var overlay in overlays)
                Add(overlay);
        }
    }

    public class MapViewInteractionOptions
    {
        public bool IsMagnifierEnabled { get; set; } = true;
        public bool IsPanEnabled { get; set; } = true;
    }

    public class GeometryChangedEventArgs : EventArgs
    {
        public GeometryChangedEventArgs(GeometryBase newGeometry)
        {
            NewGeometry = newGeometry;
        }

        public GeometryBase NewGeometry { get; }
    }
}

namespace Esri.ArcGISRuntime.UI.Controls
{
    // The core library and the app import this namespace and use nothing from it.
    internal static class ControlsNamespace
    {
    }
}
