/*
 * Maps bore-profile coordinates to canvas pixels and back, and builds the grid lines and scale
 * marks drawn around the profile. The constructor and SetCanvasScale fit the widest horizontal
 * span of the selected bore (its start, its end and its target points) into the canvas width.
 * ResetYScaling then fits the bore's vertical dimensions into the canvas height. Together they set
 * the shared _zero origin and the per-axis scales that ToSkPoint, ToBorePathPoint, the length
 * converters and the grid builders all read. After that, Zoom and Pan change only _xScale and
 * _zero.X, so the vertical axis stays fixed while the horizontal one is zoomed and scrolled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using Galrinor.BoreAssist.Calc;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.ProfileView
{
    public class ProfileViewPointConverter : IPointConverter
    {
        /// <summary>
        /// Screen position of the model origin. X moves with zoom and pan; Y is set only by
        /// ResetYScaling.
        /// </summary>
        private SKPoint _zero;
        /// <summary>
        /// Fit-to-width X scale in pixels per model unit. Zoom multiplies this by the zoom factor,
        /// so repeated zooms do not compound.
        /// </summary>
        private double _originalXScale;
        private double _xScale;
        private double _yScale;
        private SKSize _displaySize;
        private double _boreLength;
        private readonly Worksite _worksite;
        private readonly bool _isImperial;
        private readonly string _unitsLabel;
        /// <summary>
        /// Display scale factor that sets the side margins: the fit leaves 5% of the width times
        /// this value on each side.
        /// </summary>
        private readonly float _scale;
        /// <summary>
        /// Zoom factor. Zoom keeps it at 1 or above, and 1 means the bore exactly fits the width.
        /// </summary>
        private float _zoom = 1f;

        /// <summary>
        /// Wraps the single bore in a new Worksite and passes it to the worksite constructor.
        /// </summary>
        [Obsolete("Use worksite constructor")]
        public ProfileViewPointConverter(
            SKSize displaySize,
            float scale,
            BorePath borePath,
            RigConfiguration config) : this(displaySize, scale, new Worksite(new List<BorePath> {borePath}), config)
        { }

        public ProfileViewPointConverter(
            SKSize displaySize, 
            float scale, 
            Worksite worksite,
            RigConfiguration config)
        {
            _worksite = worksite;
            _displaySize = displaySize;
            _scale = scale;
            // Target points may lie beyond the bore's start or end, so the span runs from the
            // smallest to the largest X among start, end and targets. An empty target list adds 0
            // to both comparisons.
            double largestTargetPoint = _worksite.SelectedBore.TargetPoints.Count > 0 ? _worksite.SelectedBore.TargetPoints.Max(t => t.X) : 0;
            double leastTargetPoint = _worksite.SelectedBore.TargetPoints.Count > 0 ? _worksite.SelectedBore.TargetPoints.Min(t => t.X) : 0;
            double right = Math.Max(_worksite.SelectedBore.End.X, largestTargetPoint);
            double left = Math.Min(_worksite.SelectedBore.Start.X, leastTargetPoint);
            _boreLength = right - left;
            // Example: width 1000, _scale 1, left -10 and right 190 give a span of 200 and 900 /
            // 200 = 4.5 pixels per unit. Then _zero.X = 50 + 45 = 95, so left lands at 50 and
            // right at 950, 5% in from each edge.
            _xScale = (_displaySize.Width - _displaySize.Width * .1f * _scale) / _boreLength;
            _originalXScale = _xScale;
            // _zero.Y starts at 0 here and is set by the ResetYScaling call at the end of the
            // constructor.
            _zero = new SKPoint
            {
                X = (float)(_displaySize.Width * .05f * _scale - left * _xScale)          
            };
            _isImperial = config.DistanceUnitType == RigConfigurationEnums.DistanceUnitType.Imperial;
            // Suffix for grid and scale labels: a foot mark in imperial mode, m otherwise.
            _unitsLabel = _isImperial ? "'" : "m";

            ResetYScaling(_worksite);
        }

        /// <summary>
        /// Fits the selected bore's vertical dimensions into the canvas height. Call it again
        /// whenever _zero is rebuilt, because this is the only place _zero.Y is set.
        /// </summary>
        public void ResetYScaling(Worksite worksite)
        {
            var dimensions = BoreVerticalDimensionsCalculator.SelectedBoreVerticalDimensions(worksite);
            var depthIncrementBy = 5;
            var converted = UnitConversionMath.ConvertToMetricDecimal(depthIncrementBy);
            // Depth is floored at 5 units (5 metres, or 5 feet converted to metric in imperial
            // mode), so a flat or very shallow bore cannot give a zero or huge divisor.
            var topoRelativeDepth = _isImperial ? Math.Max(dimensions.Depth, converted) : Math.Max(dimensions.Depth, depthIncrementBy);

            // Usable height after the margins. With height 1000 and _scale 1 this is 1000 - 200 =
            // 800 pixels.
            var height = _displaySize.Height - _displaySize.Height * (_scale * .1 + .1);

            _yScale = height / topoRelativeDepth;
            // Places the origin so that a model height equal to dimensions.Max lands 10% of the
            // canvas height below the top.
            var heightOfTop = _displaySize.Height * 0.1 + dimensions.Max * _yScale;
            _zero.Y = Convert.ToSingle(heightOfTop);
        }

        /// <summary>
        /// Changes the horizontal zoom around the pointer: a zoomDelta above 1 zooms in and one
        /// below 1 zooms out, while the bore position under xPosition stays at xPosition.
        /// </summary>
        public void Zoom(float zoomDelta, double xPosition)
        {
            // Reads the bore X under the pointer using the old scale and origin, before either of
            // them changes.
            var borePathPoint = ToBorePathPoint(new SKPoint
            {
                X = Convert.ToSingle(xPosition)
            });

            // Handle zoom in
            if (zoomDelta >= 1)
            {
                // Both branches add zoomDelta - 1, so a delta of 1.5 raises the zoom by 0.5 and a
                // delta of 0.8 lowers it by 0.2.
                _zoom += zoomDelta - 1;
            }
            // Handle zoom out
            else
            {
                _zoom -= (1 - zoomDelta);
            }
            
            // Zoom cannot drop below the fit-to-width view.
            _zoom = Math.Max(1, _zoom);
            _xScale = _originalXScale * _zoom;

            // This uses the new _xScale. Example: with _xScale 4.5, _zero.X 95 and xPosition 500,
            // the bore X is 90. At zoom 2 the length becomes 810, so _zero.X becomes -310 and X 90
            // still maps to 500.
            var length = ConvertLengthX((float)borePathPoint.X);
            var newZeroX = (float)(xPosition - length);
            var newZeroY = _zero.Y;
            _zero = new SKPoint
            {
                X = newZeroX,
                Y = newZeroY
            };
        }

        /// <summary>
        /// Scrolls horizontally by xDelta pixels only while the bore overflows the canvas on the
        /// side being revealed. A positive delta moves content right only if the leftmost of start
        /// and targets is left of 5% of the width. A negative delta moves it left only if the
        /// rightmost of end and targets is right of 95%. Once that edge is back inside the margin,
        /// further pans in that direction are ignored.
        /// </summary>
        public void Pan(double xDelta)
        {
            var path = _worksite.SelectedBore;

            // Allow to pan right if zoomed in
            if (xDelta > 0)
            {
                var leftest = path.Start.X;
                if (path.TargetPoints.Count > 0)
                {
                    leftest = Math.Min(path.TargetPoints.Min(point => point.X), leftest);
                }
                if (ToSkiaX(leftest) < _displaySize.Width * .05)
                {
                    _zero.X = Convert.ToSingle(_zero.X + xDelta);
                }
            }
            // Allow to pan left if zoomed in
            else
            {
                var rightest = path.End.X;
                if (path.TargetPoints.Count > 0)
                {
                    rightest = Math.Max(path.TargetPoints.Max(point => point.X), rightest);
                }
                if (ToSkiaX(rightest) > _displaySize.Width * .95)
                {
                    _zero.X += Convert.ToSingle(xDelta);
                }
            }
        }

        public SKPoint ZeroPoint()
        {
            return _zero;
        }

        /// <summary>
        /// Model to screen conversion. X grows rightward from _zero.X. Y is flipped because screen
        /// Y grows downward, so higher model points appear nearer the top.
        /// </summary>
        public SKPoint ToSkPoint(Point3D point)
        {
            double x = _zero.X + point.X * _xScale;
            double y = _zero.Y - point.Y * _yScale;
            return new SKPoint(Convert.ToSingle(x), Convert.ToSingle(y));
        }

        private double ToSkiaX(double distanceAlongBore)
        {
            return ToSkPoint(new Point3D {X = distanceAlongBore}).X;
        }

        /// <summary>
        /// Inverse of ToSkPoint for X and Y; the result's Z keeps its default.
        /// </summary>
        public Point3D ToBorePathPoint(SKPoint point)
        {
            double x = (point.X - _zero.X) / _xScale;
            double y = -(point.Y - _zero.Y) / _yScale;
            return new Point3D
            {
                X = x,
                Y = y
            };
        }

        /// <summary>
        /// Returns the model height under the screen point minus the topography height at that bore
        /// X, so a point below ground gives a negative value.
        /// </summary>
        public double GetBoreDepthAtSKPoint(BorePath path, SKPoint point)
        {
            Point3D borePathPoint = ToBorePathPoint(point);
            return borePathPoint.Y - path.GetTopographyHeight(borePathPoint.X);
        }

        /// <summary>
        /// Undoes the subtraction in GetBoreDepthAtSKPoint by adding the topography height at boreX
        /// back to a depth measured from it.
        /// </summary>
        public double GetDepthFromCenterLine(BorePath path, double boreX, double depthRelativeToTopography)
        {
            return path.GetTopographyHeight(boreX) + depthRelativeToTopography;
        }

        /// <summary>
        /// Builds horizontal grid lines spaced by a round step chosen from the bore depth in the
        /// display unit. Lines run from the zero line down to the canvas bottom, and from one step
        /// above it up to the top edge.
        /// </summary>
        public IEnumerable<HorizontalGridLine> ElevationLines(BorePath borePath)
        {
            List<HorizontalGridLine> lines = new List<HorizontalGridLine>();
            double top = BoreVerticalDimensionsCalculator.SelectedBoreVerticalDimensions(_worksite).Depth;
            if (_isImperial)
            {
                top = UnitConversionMath.ConvertToImperialDecimal(top);
            }

            // Step in display units; for example, a depth of 75 gives a step of 10.
            var labelIncrementer = GetYScaleRate(top);
            var converted = UnitConversionMath.ConvertToMetricDecimal(labelIncrementer);
            // Pixel spacing of one step. In imperial mode the step is first converted back to the
            // metric model unit before scaling.
            var gridScale = ConvertLengthY(Convert.ToSingle(_isImperial ? converted : labelIncrementer));

            lines.AddRange(CreateHorizontalGridAboveZero(gridScale, labelIncrementer));
            lines.AddRange(CreateHorizontalLinesBelowZero(gridScale, labelIncrementer));

            return lines;
        }

        /// <summary>
        /// Pixels for a model length along X, which equals length times _xScale because the origin
        /// cancels out.
        /// </summary>
        public float ConvertLengthX(float length)
        {
            Point3D point = new Point3D
            {
                X = length,
            };
            SKPoint skPoint = ToSkPoint(point);
            return skPoint.X - ZeroPoint().X;
        }

        /// <summary>
        /// Pixels for a model length along Y, made positive because the Y axis is flipped.
        /// </summary>
        public float ConvertLengthY(float length)
        {
            Point3D point = new Point3D{ Y = length};
            SKPoint skPoint = ToSkPoint(point);
            return Math.Abs(skPoint.Y - ZeroPoint().Y);
        }

        /// <summary>
        /// Builds tick marks 20 to 30 pixels above the canvas bottom at every multiple of the step.
        /// They run from before the leftmost point to past the rightmost, and are labelled in the
        /// display unit.
        /// </summary>
        public List<VerticalGridLine> XScaleMarks(BorePath bore)
        {
            List<VerticalGridLine> lines = new List<VerticalGridLine>();
            var boreEndpoint = bore.End.X;
            if (_isImperial)
            {
                boreEndpoint = UnitConversionMath.ConvertToImperialDecimal(boreEndpoint);
            }

            // The step is based on the bore end divided by the zoom factor, so zooming in gives
            // finer ticks.
            var scale = GetXScaleRate(boreEndpoint);
            var leftPoint = bore.Start.X;
            var rightPoint = boreEndpoint;

            if (bore.TargetPoints.Count > 0)
            {
                leftPoint = Math.Min(bore.TargetPoints.Min(point => point.X), leftPoint);
                leftPoint = _isImperial ? UnitConversionMath.ConvertToImperialDecimal(leftPoint) : leftPoint;
                rightPoint = Math.Max(bore.TargetPoints.Max(point => point.X), bore.End.X);             
                rightPoint = _isImperial ? UnitConversionMath.ConvertToImperialDecimal(rightPoint) : rightPoint;
            }
            else if (_isImperial)
            {
                leftPoint = UnitConversionMath.ConvertToImperialDecimal(leftPoint);
            }

            // Metric example: leftPoint -12 and step 50 give floor(12 / 50) = 0, plus 1 because
            // -12 is not a whole multiple, so start = -50. rightPoint 230 is not a multiple
            // either, so end = 280 and the ticks run -50, 0, 50 … 250.
            double leftLineCount = Math.Floor(Math.Abs(leftPoint) / scale);
            leftLineCount = ((int) leftPoint % scale == 0) ? leftLineCount : leftLineCount + 1;
            var start = (int) (-1 * leftLineCount * scale);
            var end = (int) rightPoint % scale == 0 ? rightPoint : rightPoint + scale;

            for (int i = start; i <= end; i = i + scale)
            {
                // Tick values are in display units, so imperial ones are converted back to metric
                // before placement.
                var converted = _isImperial ? UnitConversionMath.ConvertToMetricDecimal(i) : i;
                SKPoint from = new SKPoint(ToSkPoint(new Point3D{X=converted}).X, _displaySize.Height - 20);
                SKPoint to = new SKPoint(ToSkPoint(new Point3D{X=converted}).X, _displaySize.Height - 30);
                // D2 pads to at least two digits, so 0 is labelled 00.
                lines.Add(new VerticalGridLine(new[]{from,to}, i.ToString("D2") + _unitsLabel));
            }

            return lines;
        }

        /// <summary>
        /// Refits both axes to a new canvas size, which discards any zoom and pan.
        /// </summary>
        public void SetCanvasScale(SKSize size)
        {
            _displaySize = size;
            double largestTargetPoint = _worksite.SelectedBore.TargetPoints.Count > 0 ? _worksite.SelectedBore.TargetPoints.Max(t => t.X) : 0;
            double leastTargetPoint = _worksite.SelectedBore.TargetPoints.Count > 0 ? _worksite.SelectedBore.TargetPoints.Min(t => t.X) : 0;
            double right = Math.Max(_worksite.SelectedBore.End.X, largestTargetPoint);
            double left = Math.Min(_worksite.SelectedBore.Start.X, leastTargetPoint);
            _boreLength = right - left;
            // Resizing fits the bore again as the constructor does, with the zoom back at 1.
            _xScale = (_displaySize.Width - _displaySize.Width * .1f * _scale) / _boreLength;
            _originalXScale = _xScale;
            _zoom = 1f;
            _zero = new SKPoint
            {
                X = (float)(_displaySize.Width * .05f * _scale - left * _xScale)
            };

            // The rebuilt _zero has Y 0, so the vertical fit must be redone for the new height.
            ResetYScaling(_worksite);
        }

        /// <summary>
        /// Picks a grid step for a span: above 1000 gives 500, 500 to 1000 gives 100, 100 up to 500
        /// gives 50, above 50 and below 100 gives 10, 10 to 50 gives 5, and anything under 10 gives
        /// 1. For example, 100 gives 50 while 50 gives 5.
        /// </summary>
        private int GetScaleRate(double distance)
        {
            var scale = 1;
            if (distance > 1000)
            {
                scale = 500;
            }
            else if (1000 >= distance && distance >= 500)
            {
                scale = 100;
            }
            else if (500 > distance && distance >= 100)
            {
                scale = 50;
            }
            else if (100 > distance && distance > 50)
            {
                scale = 10;
            }
            else if (50 >= distance && distance >= 10)
            {
                scale = 5;
            }

            return scale;
        }

        private int GetXScaleRate(double boreLength)
        {
            return GetScaleRate(boreLength / _zoom);
        }

        private int GetYScaleRate(double depth)
        {
            return GetScaleRate(depth);
        }

        /// <summary>
        /// Lines above the zero line on screen, one step apart until the top edge, labelled minus
        /// one step, minus two steps and so on.
        /// </summary>
        private List<HorizontalGridLine> CreateHorizontalLinesBelowZero(float gridScale, int labelIncrementer)
        {
            List<HorizontalGridLine> horizontalLines = new List<HorizontalGridLine>();
            float currentPositionY = _zero.Y - gridScale;
            int labelDepthIncrementer = 0;

            for (float i = currentPositionY; i > 0; i -= gridScale)
            {
                labelDepthIncrementer -= labelIncrementer;
                HorizontalGridLine horizontalGridLine = CreateHorizontalGridLine(i, labelDepthIncrementer);
                horizontalLines.Add(horizontalGridLine);
            }

            return horizontalLines;
        }

        /// <summary>
        /// Lines from the zero line down to the canvas bottom, labelled 0 and then one more step
        /// for each line.
        /// </summary>
        private List<HorizontalGridLine> CreateHorizontalGridAboveZero(float gridScale, int labelIncrementer)
        {
            List<HorizontalGridLine> horizontalLines = new List<HorizontalGridLine>();
            float currentPositionY = _zero.Y;
            int labelDepthIncrementer = 0;

            for (float i = currentPositionY; i <= _displaySize.Height; i += gridScale)
            {
                HorizontalGridLine horizontalGridLine = CreateHorizontalGridLine(i, labelDepthIncrementer);
                horizontalLines.Add(horizontalGridLine);
                labelDepthIncrementer += labelIncrementer;
            }

            return horizontalLines;
        }

        private HorizontalGridLine CreateHorizontalGridLine(float yPosition, int distanceForLabel)
        {
            // Lines start slightly left of the plotting margin (5% × _scale minus 2% of the width)
            // and end at 99% of the width.
            SKPoint from = new SKPoint(_displaySize.Width * (_scale * .05f - .02f), yPosition);
            SKPoint to = new SKPoint(_displaySize.Width * .99f, yPosition);
            return new HorizontalGridLine(new[] { from, to }, distanceForLabel.ToString("00") + _unitsLabel);
        }
    }
}
