/*
 * An immutable bundle of an oval's canvas center, its horizontal and vertical radii, and the paint
 * to draw it with, all set once in the constructor.
 */
using SkiaSharp;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.ProfileView
{
    public class OvalData
    {
        public SKPoint Point { get; }
        public float XRadius { get; }
        public float YRadius { get; }
        public SKPaint Paint { get; }

        public OvalData(SKPoint point, float xRadius, float yRadius, SKPaint paint)
        {
            Point = point;
            XRadius = xRadius;
            YRadius = yRadius;
            Paint = paint;
        }
    }
}
