/*
 * Joins the topography points, in their enumeration order, into one open SKPath drawn as a 2-pixel
 * green line.
 */
using System.Collections.Generic;
using System.Linq;
using MoreLinq;
using SkiaSharp;

namespace Galrinor.BoreAssist.ProfileView
{
    public class Topography : IPathItem
    {
        private readonly IEnumerable<TopographyPoint> _points;

        public Topography(IEnumerable<TopographyPoint> points)
        {
            _points = points;
        }

        public IEnumerable<TopographyPoint> TopographyPoints()
        {
            return _points;
        }

        public IEnumerable<SKPaint> Paints() => new List<SKPaint> {
             new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                StrokeWidth = 2,
                IsAntialias = true,
                Color = ProfileViewStyles.Green
            },
        };

        /// <summary>
        /// Returns null when the points are null or empty. The sequence is enumerated again on
        /// every call.
        /// </summary>
        public SKPath Path()
        {
            SKPath path = null;
            if (_points != null && _points.Any())
            {
                path = new SKPath();

                path.MoveTo(_points.First().Point);
                _points.Skip(1).ForEach(point =>
                {
                    path.LineTo(point.Point);
                });
            }

            return path;
        }
    }
}
