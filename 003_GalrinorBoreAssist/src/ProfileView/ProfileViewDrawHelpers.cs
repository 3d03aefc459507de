/*
 * Builds the drawable pieces of the profile view and sizes its vertical extent. Each drawable
 * exposes a path and a list of paints. DrawHelper strokes or fills that path once per paint
 * through an ICanvasDelegator, which forwards every call to a SkiaSharp canvas. Grid lines also
 * draw a text label. BoreVerticalDimensionsCalculator collects Y values from the selected bore,
 * its surroundings and its planned rods to find the lowest and highest points to show. DragDetails
 * adds up how far a drag has moved, so an item stays locked in place until the movement passes a
 * threshold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoreLinq;
using SkiaSharp;
using Galrinor.BoreAssist.Calc;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.Repository;

namespace Galrinor.BoreAssist.ProfileView
{
    /// <summary>
    /// Draws a single straight segment from the first point to the last, so any points in between
    /// are ignored. By default the label is empty and is anchored at the first point; subclasses
    /// override both methods to place a visible label.
    /// </summary>
    public class BaseGridLine : IGridLine, IPathItem
    {
        /// <summary>
        /// This sequence is enumerated again by every First and Last call. It must hold at least
        /// one point, otherwise Path and LabelStartPoint throw.
        /// </summary>
        public IEnumerable<SKPoint> Points;

        public BaseGridLine(IEnumerable<SKPoint> points)
        {
            Points = points;
        }

        public SKPath Path()
        {
            var path = new SKPath();
            path.MoveTo(Points.First());
            path.LineTo(Points.Last());
            return path;
        }

        public IEnumerable<SKPaint> Paints()
        {
            // A new paint is created on every call, so callers can change the returned paint
            // without affecting later draws.
            return new List<SKPaint>
            {
                new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    StrokeWidth = 1,
                    Color = ProfileViewStyles.BlackTransparent,
                }
            };
        }

        public SKPaint TextPaint()
        {
            return new SKPaint
            {
                TextSize = 14,
                IsAntialias = true,
                Color = ProfileViewStyles.Black,
                IsStroke = false,
            };
        }

        public virtual string LabelText()
        {
            return "";
        }

        public virtual SKPoint LabelStartPoint()
        {
            return Points.First();
        }
    }

    public class BaseProfileViewItem
    {
        public SKPoint Point;

        /// <summary>
        /// The check is inclusive at both ends. For example, with a center of 100 and a buffer of
        /// 5, a hit at 105 is inside the area but a hit at 105.1 is not.
        /// </summary>
        protected bool InArea(float hitPoint, float searchCenter, float buffer)
        {
            return hitPoint >= (searchCenter - buffer) && hitPoint <= (searchCenter + buffer);
        }

        public double GetCartesianDistance(double x, double y)
        {
            // This is the straight-line Euclidean distance from Point to (x, y). For example,
            // Point (0,0) and (3,4) are 5 apart.
            return Math.Sqrt(Math.Pow(Point.X - x, 2) + Math.Pow(Point.Y - y, 2));
        }
    }

    /// <summary>
    /// Draws a polyline through the rod points in the order they were given.
    /// </summary>
    public class BoreLine : IPathItem
    {
        private readonly List<ProfileViewRodPoint> _rodPoints;

        public BoreLine(IEnumerable<ProfileViewRodPoint> rodEndPoints)
        {
            // ToList copies the points into a new list, so later changes to the source sequence do
            // not change the path.
            _rodPoints = rodEndPoints.ToList();
        }

        public IEnumerable<SKPaint> Paints()
        {
            return new List<SKPaint>
            {
                new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    StrokeWidth = 2,
                    IsAntialias = true,
                    Color = ProfileViewStyles.Black,
                },
            };
        }

        public SKPath Path()
        {
            var result = new SKPath();
            // First throws if the list is empty, so the bore line needs at least one rod point.
            var first = _rodPoints.First();
            result.MoveTo(first.Location);

            _rodPoints.Skip(1).ForEach(point => { result.LineTo(point.Location); });
            return result;
        }
    }

    public class BoreVerticalDimensionsCalculator
    {
        public static BoreVerticalDimensions SelectedBoreVerticalDimensions(Worksite worksite)
        {
            var bore = worksite.SelectedBore;
            // Min and max start from the bore's start and end depths, so the range always covers
            // both endpoints even when no other points exist.
            var min = Math.Min(bore.Start.Y, bore.End.Y);
            var max = Math.Max(bore.Start.Y, bore.End.Y);
            // The rod plan is computed once here and shared by the utility and obstacle checks,
            // and its points are also added to the list themselves.
            var rodPlanPoints = RodByRod.RodPlan(bore);
            var pointsList = new List<Point3D>();
            pointsList.AddRange(bore.TargetPoints);
            pointsList.AddRange(bore.TopographyPoints.Select(t => t.RelativeBorePoint));
            pointsList.AddRange(UtilityIntersectionDrawablePoints(worksite.Utilities, rodPlanPoints, bore));
            pointsList.AddRange(ObstacleDimensionPoints(worksite.Obstacles, rodPlanPoints, bore));
            pointsList.AddRange(rodPlanPoints);

            pointsList.ForEach(point =>
            {
                min = Math.Min(min, point.Y);
                max = Math.Max(max, point.Y);
            });

            // For example, a max of 2 and a min of -5 give a depth of 7.
            return new BoreVerticalDimensions
            {
                Max = max,
                Min = min,
                Depth = max - min
            };
        }

        private static List<Point3D> ObstacleDimensionPoints(List<IObstacle> obstacles, IEnumerable<RodPoint> rodPlan,
            BorePath referenceBore)
        {
            var result = new List<Point3D>();
            var obstacleIntersections = new ObstacleIntersection();
            // Only obstacles that cross the planned rod path add points, so obstacles away from
            // the bore do not stretch the vertical range.
            obstacles.Where(obstacle => obstacleIntersections.IsIntersecting(obstacle, rodPlan, referenceBore))
                .ForEach(obstacle =>
                {
                    var center = obstacle.CenterPointOn(referenceBore);
                    var halfLength = obstacle.Length / 2.0;
                    var halfHeight = obstacle.Height / 2.0;
                    // These two points are opposite corners of the obstacle's box around its
                    // center. For example, a center at Y -3 with a height of 1 gives Y values of
                    // -3.5 and -2.5.
                    var start = new Point3D { X = center.X - halfLength, Y = center.Y - halfHeight, Z = center.Z };
                    var end = new Point3D { X = center.X + halfLength, Y = center.Y + halfHeight, Z = center.Z };
                    result.Add(start);
                    result.Add(end);
                });

            return result;
        }

        private static List<Point3D> UtilityIntersectionDrawablePoints(List<Utility> utilities,
            IEnumerable<RodPoint> rodPlan, BorePath borePath)
        {
            var result = new List<Point3D>();
            var utilityIntersections = new UtilityIntersections();

            utilities.ForEach(utility =>
            {
                // Each intersection adds one point raised by the utility's clearance and, in the
                // next statement, one point lowered by it. This keeps the whole clearance band
                // inside the range. Intersections is evaluated once for each of the two
                // statements.
                result.AddRange(utilityIntersections.Intersections(utility, rodPlan, borePath).Select(point =>
                    new Point3D
                    {
                        X = point.X,
                        Y = point.Y + utility.Clearance,
                        Z = point.Z
                    }));
                result.AddRange(utilityIntersections.Intersections(utility, rodPlan, borePath).Select(point =>
                    new Point3D
                    {
                        X = point.X,
                        Y = point.Y - utility.Clearance,
                        Z = point.Z
                    }));
            });
            return result;
        }
    }

    /// <summary>
    /// Holds the canvas it was given and forwards each call to it unchanged, so drawing code
    /// depends only on the ICanvasDelegator interface.
    /// </summary>
    public class CanvasDelegator : ICanvasDelegator
    {
        private readonly SKCanvas _canvas;

        public CanvasDelegator(SKCanvas canvas)
        {
            _canvas = canvas;
        }

        public void Scale(float scale)
        {
            _canvas.Scale(scale);
        }

        public void DrawPath(SKPath path, SKPaint paint)
        {
            _canvas.DrawPath(path, paint);
        }

        public void DrawText(string text, SKPoint point, SKPaint paint)
        {
            _canvas.DrawText(text, point, paint);
        }

        public void Clear(SKColor color)
        {
            _canvas.Clear(color);
        }

        public void DrawOval(float x, float y, float xRadius, float yRadius, SKPaint paint)
        {
            _canvas.DrawOval(x, y, xRadius, yRadius, paint);
        }
    }

    public class CanvasDelegatorProvider : ICanvasDelegatorProvider
    {
        /// <summary>
        /// Returns a new wrapper on every call, bound to the canvas passed in.
        /// </summary>
        public ICanvasDelegator Delegator(SKCanvas canvas)
        {
            return new CanvasDelegator(canvas);
        }
    }

    public class DragDetails
    {
        public SKPoint Start;
        public SKPoint PreviousLocation;
        public IDraggable DragItem { get; }
        private float _totalDistance;
        private readonly float _snapThreshold;

        public DragDetails(IDraggable item, SKPoint start, float snapThreshold)
        {
            Start = start;
            PreviousLocation = start;
            _snapThreshold = snapThreshold;
            DragItem = item;
        }

        public void Track(SKPoint point)
        {
            // Distances are summed between successive points, so the total is the length of the
            // path travelled, not how far the item ends up from Start. For example, moving 3 right
            // and then 3 back totals 6.
            var distance = SKPoint.Distance(PreviousLocation, point);
            _totalDistance += distance;
            PreviousLocation = point;
        }

        /// <summary>
        /// The item stays locked while the accumulated distance is below the threshold. Because the
        /// total only ever grows, once the drag unlocks it never locks again.
        /// </summary>
        public bool IsLocked()
        {
            return _totalDistance < _snapThreshold;
        }
    }

    public class DrawHelper
    {
        public void Draw(ICanvasDelegator canvas, IOvalSymbol item)
        {
            item.Shapes().ForEach(shape =>
            {
                canvas.DrawOval(shape.Point.X, shape.Point.Y, shape.XRadius, shape.YRadius, shape.Paint);
            });
        }

        public void Draw(ICanvasDelegator canvas, IPathItem item)
        {
            // Paints are applied in list order, so for EndPoint the fill is drawn first and the
            // outline on top. Path is called again for each paint.
            item.Paints().ForEach(paint => { canvas.DrawPath(item.Path(), paint); });
        }

        public void Draw(ICanvasDelegator canvas, IGridLine item)
        {
            // The cast selects the IPathItem overload. Passing the IGridLine as it is would
            // resolve to this same overload again. Drawing the line first places the label on top
            // of it.
            Draw(canvas, (IPathItem)item);
            canvas.DrawText(item.LabelText(), item.LabelStartPoint(), item.TextPaint());
        }
    }

    /// <summary>
    /// Shows a fixed octagon marker of size 15 at the given position. InHitArea always returns
    /// false, so hit tests never select this marker. Id returns the same text as Name.
    /// </summary>
    public class EndPoint : BaseProfileViewItem, IProfileViewItem, IPathItem
    {
        private readonly SKPath _path;

        public EndPoint(float x, float y)
        {
            // The octagon is built once at construction, and Path returns that same instance on
            // every call.
            _path = new SymbolBuilder().Octagon(x, y, 15);
            Point = new SKPoint(x, y);
        }

        public bool InHitArea(SKPoint hit)
        {
            return false;
        }

        public string Name()
        {
            return "EndPoint";
        }

        public string Id()
        {
            return Name();
        }

        public object GetBoreItemParent()
        {
            return null;
        }

        public IEnumerable<SKPaint> Paints()
        {
            return new List<SKPaint>
            {
                new SKPaint
                {
                    IsAntialias = true,
                    Style = SKPaintStyle.Fill,
                    Color = ProfileViewStyles.RedTransparent,
                },
                new SKPaint
                {
                    IsAntialias = true,
                    Style = SKPaintStyle.Stroke,
                    Color = ProfileViewStyles.Red,
                    StrokeWidth = 1,
                }
            };
        }

        public SKPath Path()
        {
            return _path;
        }
    }

    public class HorizontalGridLine : BaseGridLine
    {
        private string _labelText;

        public HorizontalGridLine(IEnumerable<SKPoint> points, string label) : base(points)
        {
            _labelText = label;
        }

        public override string LabelText()
        {
            // Labels that are not exactly three characters long are returned unchanged.
            if (_labelText.Length != 3) return _labelText;

            // Prefix a label with an extra space to achieve center alignment
            // for labels of length 3
            return " " + _labelText;
        }

        public override SKPoint LabelStartPoint()
        {
            // Puts the label 33 units to the left of the line's first point and 5 units lower,
            // because Y grows downward in Skia. For example, a first point at (50,200) places the
            // label at (17,205).
            return new SKPoint(Points.First().X - 33, Points.First().Y + 5);
        }
    }
}
