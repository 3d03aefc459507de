/*
 * Draws the bore start as a fixed marker: a 25-pixel triangle at the given screen point, filled
 * translucent red with a 1-pixel red outline.
 */
using System.Collections.Generic;
using SkiaSharp;


namespace Galrinor.BoreAssist.ProfileView
{
    public class StartPoint : BaseProfileViewItem, IProfileViewItem, IPathItem
    {
        /// <summary>
        /// A new pair of paints is built on every call, with the fill listed before the outline.
        /// </summary>
        public IEnumerable<SKPaint> Paints() => new List<SKPaint> {
                new SKPaint
            {
                IsAntialias = true,
                Style = SKPaintStyle.Fill,
                Color = ProfileViewStyles.RedTransparent
            },
                new SKPaint
            {
                IsAntialias = true,
                Style = SKPaintStyle.Stroke,
                Color = ProfileViewStyles.Red,
                StrokeWidth = 1
            }
        };

        private readonly SKPath _path;

        public StartPoint(float x, float y, double rotation)
        {
            _path = new SymbolBuilder().Triangle(x, y, 25, rotation);
            Point = new SKPoint(x, y);
        }

        /// <summary>
        /// Always returns false, so hit tests never pick this marker.
        /// </summary>
        public bool InHitArea(SKPoint hit)
        {
            return false;
        }

        public string Name()
        {
            return "StartPoint";
        }

        /// <summary>
        /// The Id equals the fixed name, so every start marker shares the same Id.
        /// </summary>
        public string Id()
        {
            return Name();
        }


        public object GetBoreItemParent()
        {
            return null;
        }

        public SKPath Path()
        {
            return _path;
        }

    }
}
