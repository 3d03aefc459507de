/*
 * Builds SkiaSharp paths for marker symbols at screen coordinates: a rotatable equilateral
 * triangle, an octagon and an axis-aligned rectangle. Each is returned as a new closed path.
 */
using System;
using SkiaSharp;

namespace Galrinor.BoreAssist.ProfileView
{
    public class SymbolBuilder
    {
        public SKPath Triangle(float x, float y, float height) => Triangle(x, y, height, 0);
        public SKPath Triangle(float x, float y, float height, double rotationInRadians)
        {
            var path = new SKPath();

            // Half the side of an equilateral triangle of this height, rounded to whole pixels.
            // For example, height 25 gives sqrt(208.3) ≈ 14.4, so s is 14 and the base is 28.
            int s = Convert.ToInt32(Math.Sqrt(height * height / 3));

            path.MoveTo(x, y);
            path.LineTo(x - 2 * s, y);
            path.LineTo(x - s, y - height);
            path.LineTo(x, y);
            path.Close();
            // Rotates about (x, y), the triangle's bottom-right corner, by the requested angle
            // minus 30°.
            path.Transform(SKMatrix.MakeRotation((float)(rotationInRadians - Math.PI / 6), x, y));
            return path;
        }

        public SKPath Octagon(float x, float y, float radius)
        {
            // Example: radius 10 gives s = round(14.14) = 14. The corners then sit on the square
            // of half-width 10, 4 pixels either side of the centre lines.
            int s = Convert.ToInt32(Math.Sqrt(2 * radius * radius));
            var path = new SKPath();
            path.MoveTo(x + radius, y + radius - s);
            path.LineTo(x + radius, y - radius + s);
            path.LineTo(x - radius + s, y + radius);
            path.LineTo(x + radius - s, y + radius);
            path.LineTo(x - radius, y - radius + s);
            path.LineTo(x - radius, y + radius - s);
            path.LineTo(x + radius - s, y - radius);
            path.LineTo(x - radius + s, y - radius);
            path.LineTo(x + radius, y + radius - s);
            path.Close();
            return path;
        }

        /// <summary>
        /// height runs along Y and length along X, and both are centred on (x, y).
        /// </summary>
        public SKPath Rectangle(float x, float y, float height, float length)
        {
            SKPath path = new SKPath();
            float halfHeight = height / 2;
            float halfLength = length / 2;
            path.MoveTo(x - halfLength, y + halfHeight);
            path.LineTo(x + halfLength, y + halfHeight);
            path.LineTo(x + halfLength, y - halfHeight);
            path.LineTo(x - halfLength, y - halfHeight);
            path.LineTo(x - halfLength, y + halfHeight);
            path.Close();
            return path;
        }
    }
}
