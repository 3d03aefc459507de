/*
 * Turns a list of canvas segments into one stroked path drawn in a single color. The two factory
 * methods pick the overbend or hazard-collision color. Path draws each segment as its own subpath,
 * and Paints returns one antialiased stroke 2.2 pixels wide in that color.
 */
using System.Collections.Generic;
using SkiaSharp;

namespace Galrinor.BoreAssist.ProfileView
{
    public class LineItems: IPathItem
    {
        private readonly SKColor _lineColor;
        private readonly List<Line> _lineSegments;

        public static LineItems OverbendSegments(List<Line> lineSegments)
        {
            return new LineItems(lineSegments, ProfileViewStyles.OverbendYellow);
        }

        public static LineItems HazardCollisionSegments(List<Line> lineSegments)
        {
            return new LineItems(lineSegments, ProfileViewStyles.CollisionsOrange);
        }

        public LineItems(List<Line> lineSegments, SKColor lineColor)
        {
            _lineSegments = lineSegments;
            _lineColor = lineColor;
        }

        /// <summary>
        /// Each segment begins with MoveTo, so neighbouring segments are never joined. An empty
        /// list yields a path with zero points.
        /// </summary>
        public SKPath Path()
        {
            var path = new SKPath();
            _lineSegments.ForEach(segment =>
            {
                path.MoveTo(segment.Start);
                path.LineTo(segment.End);
            });
            return path;
        }

        public IEnumerable<SKPaint> Paints()
        {
            return new List<SKPaint>
            {
                new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    StrokeWidth = 2.2f,
                    IsAntialias = true,
                    Color = _lineColor
                }
            };
        }
    }
}
