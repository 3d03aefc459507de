/*
 * Screen marker for one point where a utility meets the bore profile. It is drawn as a filled
 * ellipse in the utility type's colour, with a dashed outer ellipse enlarged by the safety
 * clearances. Dragging it moves every adjacent utility point on the selected bore by the same
 * model offsets and moves the marker on screen. Sideways movement is held at zero until the
 * pointer leaves a 25-pixel snap zone, and it is also zero when the dragged X is at or beyond the
 * bore's start or end.
 */
using System;
using System.Collections.Generic;
using Galrinor.BoreAssist.Calc;
using Galrinor.BoreAssist.Repository;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.Services;
using SkiaSharp;

namespace Galrinor.BoreAssist.ProfileView
{
    public class UtilityPoint : BaseProfileViewItem, IDraggable, IOvalSymbol, ISelectable, IProfileViewItem
    {
        /// <summary>
        /// Radii and safety margins in the same screen units as Point, as used by Shapes and
        /// InHitArea.
        /// </summary>
        private float _yRadius;
        private float _xRadius;
        private float _xSafety;
        private float _ySafety;
        private readonly Utility _utilityParent;

        public bool IsSelected { get; set; }

        private bool _xSnap = true;

        public UtilityPoint(SKPoint point, UtilityType type, float xRadius, float yRadius, float xSafety, float ySafety, Utility utilityParent)
        {
            Point = point;
            Type = type;
            _xRadius = xRadius;
            _yRadius = yRadius;
            _xSafety = xSafety;
            _ySafety = ySafety;
            _utilityParent = utilityParent;
        }

        public UtilityType Type { get; set; }

        /// <summary>
        /// The fill turns yellow when selected, but the dashed safety outline keeps the type
        /// colour.
        /// </summary>
        public IEnumerable<OvalData> Shapes()
        {
            SKPaint fill = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                IsAntialias = true,
                Color = IsSelected ? ProfileViewStyles.SelectedYellow : Type.ToSKColor()
            };
            SKPaint dashed = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                PathEffect = ProfileViewStyles.UtilityDashEffect,
                Color = Type.ToSKColor(),
                IsAntialias = true,
                StrokeWidth = 2
            };
            return new List<OvalData>
            {
                new OvalData(Point, _xRadius, _yRadius, fill),
                new OvalData(Point, _xRadius + _xSafety, _yRadius + _ySafety, dashed)
            };
        }

        public string Name()
        {
            return _utilityParent.Label;
        }

        public bool InHitArea(SKPoint hit)
        {
            // The hit box covers the safety outline plus 10 pixels on each axis.
            var xRange = _xRadius + _xSafety + 10;
            var yRange = _yRadius + _ySafety + 10;
            return InArea(hit.X, Point.X, xRange) && InArea(hit.Y, Point.Y, yRange);
        }

        public object GetBoreItemParent()
        {
            return _utilityParent;
        }

        public void OnDrag(SKPoint screenPoint, Point3D newPoint, Worksite worksite)
        {
            var bore = worksite.SelectedBore;
            // Height is clamped between -150 and the ground height at the dragged X.
            var maxY = bore.GetTopographyHeight(newPoint.X);
            var convertedPoint = new Point3D
            {
                X = newPoint.X,
                Y = Math.Min(Math.Max(newPoint.Y, -150), maxY),
                Z = newPoint.Z
            };

            // Model point of this utility nearest the dragged position, from which the offsets are
            // measured. For example, moving from (40, -3) to (42, -2.5) gives deltaX 2 and deltaY
            // 0.5.
            var orginalPoint = _utilityParent.ClosestIntersection(convertedPoint, bore);
            var deltaY = convertedPoint.Y - orginalPoint.Y;
            // Once the pointer is 25 or more pixels sideways from the marker, the snap stays off
            // until OnDragRelease.
            if (Math.Abs(screenPoint.X - Point.X) >= 25)
            {
                _xSnap = false;
            }
            var plan = RodByRod.RodPlan(bore);
            // The Z offset follows the bore's Z along the rod plan between the old X and the new
            // X.
            var deltaZ = BoreLineIntersections.BoreZAtBoreXAlongRodPlan(convertedPoint.X, plan) - BoreLineIntersections.BoreZAtBoreXAlongRodPlan(orginalPoint.X, plan);
            var deltaX = convertedPoint.X - orginalPoint.X;

            // While snapped, or at or beyond either end of the bore, only the height changes.
            if (_xSnap || convertedPoint.X <= bore.Start.X || convertedPoint.X >= bore.End.X)
            {
                deltaX = 0;
                deltaZ = 0;
            }
            else
            {
                Point.X = screenPoint.X;
            }

            // The marker follows the pointer vertically in every case.
            Point.Y = screenPoint.Y;

            // Each adjacent utility point on the bore is shifted by the same deltas and written
            // back with UpdateLocation.
            _utilityParent.FindAdjacentUtilityPoints(orginalPoint, bore).ForEach(p =>
            {
                var point = p.PointOn(bore);
                var movedPoint = new Point3D
                {
                    X = point.X += deltaX,
                    Y = point.Y += deltaY,
                    Z = point.Z += deltaZ
                };
                p.UpdateLocation(bore, movedPoint);
            });
        }

        public void OnDragRelease()
        {
            _xSnap = true;
        }

        public string Id()
        {
            return _utilityParent.Id;
        }
    }
}
