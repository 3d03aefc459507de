/*
 * Vertical profile-view grid line that draws a fixed text label near its first point.
 */
using SkiaSharp;
using System.Collections.Generic;
using System.Linq;

namespace Galrinor.BoreAssist.ProfileView
{
    public class VerticalGridLine : BaseGridLine
    {        
        private readonly string _label;

        public VerticalGridLine(IEnumerable<SKPoint> points, string label) : base(points)
        {
            _label = label;
        }

        public override string LabelText()
        {
            return _label;
        }

        /// <summary>
        /// Shifts 4- and 5-character labels further left (11 and 15 instead of 8) and places the
        /// label 14 below the first point, since Skia's Y grows downward.
        /// </summary>
        public override SKPoint LabelStartPoint()
        {
            // Manually adjust labels to align correctly on profile view
            var adjustment = -8;
            if (LabelText().Length == 4)
            {
                adjustment = -11;
            }
            else if (LabelText().Length == 5)
            {
                adjustment = -15;
            }

            return new SKPoint(Points.First().X + adjustment, Points.First().Y + 14);
        }
    }
}
