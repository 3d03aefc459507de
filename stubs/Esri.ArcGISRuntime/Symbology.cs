// Stands in for the Esri ArcGIS Runtime map library (Esri.ArcGISRuntime.Symbology: the symbols
// graphics are drawn with). Symbols only hold their values; nothing here draws.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;

namespace Esri.ArcGISRuntime.Symbology
{
    public enum SimpleLineSymbolStyle
    {
        Solid
    }

    public enum SimpleMarkerSymbolStyle
    {
        Circle
    }

    public enum SimpleFillSymbolStyle
    {
        Solid
    }

    /// <summary>
    /// Only Center is defined here, whereas the library's HorizontalAlignment also has Left, Right
    /// and Justify.
    /// </summary>
    public enum HorizontalAlignment
    {
        Center
    }

    public enum VerticalAlignment
    {
        Top,
        Bottom
    }

    public enum FontWeight
    {
        Bold
    }

    public abstract class Symbol
    {
    }

    public abstract class MarkerSymbol : Symbol
    {
        public double OffsetX { get; set; }
        public double OffsetY { get; set; }
    }

    public class SimpleMarkerSymbol : MarkerSymbol
    {
        public SimpleMarkerSymbol(SimpleMarkerSymbolStyle style, Color color, double size)
        {
            Style = style;
            Color = color;
            Size = size;
        }

        public SimpleMarkerSymbolStyle Style { get; set; }
        public Color Color { get; set; }
        public double Size { get; set; }
    }

    public class SimpleLineSymbol : Symbol
    {
        public SimpleLineSymbol(SimpleLineSymbolStyle style, Color color, double width)
        {
            Style = style;
            Color = color;
            Width = width;
        }

        public SimpleLineSymbolStyle Style { get; set; }
        public Color Color { get; set; }
        public double Width { get; set; }
    }

    public class SimpleFillSymbol : Symbol
    {
        public SimpleFillSymbol(SimpleFillSymbolStyle style, Color color, SimpleLineSymbol outline)
        {
            Style = style;
            Color = color;
            Outline = outline;
        }

        public SimpleFillSymbolStyle Style { get; set; }
        public Color Color { get; set; }
        public SimpleLineSymbol Outline { get; set; }
    }

    public class PictureMarkerSymbol : MarkerSymbol
    {
        private PictureMarkerSymbol()
        {
        }

        public double Width { get; set; }
        public double Height { get; set; }

        /// <summary>
        /// The stream is read to its end but its picture is not decoded: the symbol's image is
        /// blank. A missing stream (an image resource that is not embedded) is refused.
        /// </summary>
        public static Task<PictureMarkerSymbol> CreateAsync(Stream imageStream)
        {
            if (imageStream == null)
                throw new ArgumentNullException(nameof(imageStream));
            imageStream.CopyTo(Stream.Null);
            return Task.FromResult(new PictureMarkerSymbol());
        }
    }

    public class TextSymbol : Symbol
    {
        public TextSymbol(string text, Color color, double size, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment)
        {
            Text = text;
            Color = color;
            Size = size;
            HorizontalAlignment = horizontalAlignment;
            VerticalAlignment = verticalAlignment;
        }

        public string Text { get; set; }
        public Color Color { get; set; }
        public double Size { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        /// <summary>
        /// Since Bold is the only FontWeight member here, an unset FontWeight reads as Bold,
        /// whereas the library's TextSymbol defaults to normal weight.
        /// </summary>
        public FontWeight FontWeight { get; set; }
        public Color HaloColor { get; set; }
        public double HaloWidth { get; set; }
    }

    public class CompositeSymbol : Symbol
    {
        public IList<Symbol> Symbols { get; } = new List<Symbol>();
    }
}
