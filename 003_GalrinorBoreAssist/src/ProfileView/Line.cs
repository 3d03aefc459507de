/*
 * Holds one straight segment in canvas coordinates, running from Start to End.
 */
using SkiaSharp;

namespace Galrinor.BoreAssist.ProfileView
{
    public class Line
    {
        public SKPoint Start { get; set; }
        public SKPoint End { get; set; }
    }
}
