/*
 * Draws an obstacle as a rectangle centered on its canvas point, with padded hit testing and
 * colors that switch when it is selected. Dragging writes a new center back to the parent obstacle
 * through UpdateCenterPoint. X moves only strictly inside the selected bore's start and end, and
 * then Z is shifted so the obstacle keeps its vertical offset from the bore at the nearest
 * intersection. Y is clamped to the range -150 to 150. The rectangle path is built once in the
 * constructor, and a drag does not change it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;
using Galrinor.BoreAssist.Calc;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.ProfileView
{
    public class ObstaclePoint : BaseProfileViewItem, IDraggable, IProfileViewItem, IPathItem, ISelectable
    {
        public bool IsSelected { get; set; }

        private readonly float _length;
        private readonly float _height;
        private readonly IObstacle _parent;
        private string _name;
        private readonly SKPath _path;

        public ObstaclePoint(int index, float centerX, float centerY, float length, float height, IObstacle parent)
        {
            _length = length;
            _height = height;
            _parent = parent;
            // Names are one-based, so index 0 becomes Obstacle1. The same string serves as Name
            // and Id, which the manager compares to restore selection across redraws.
            _name = $"Obstacle{index+1}";
            _path = new SymbolBuilder().Rectangle(centerX, centerY, height, length);
            Point = new SKPoint(centerX, centerY);
        }

        public string Name() => _name;

        public bool InHitArea(SKPoint hit)
        {
            // The hit area is the rectangle grown by 10 px on every side. For example, a 40 by 20
            // px box accepts taps up to 30 px horizontally and 20 px vertically from the center,
            // as judged by InArea.
            return InArea(hit.X, Point.X, (_length / 2) + 10f) && InArea(hit.Y, Point.Y, (_height / 2) + 10f);
        }

        public object GetBoreItemParent()
        {
            return _parent;
        }

        public SKPath Path()
        {
            return _path;
        }

        public IEnumerable<SKPaint> Paints()
        {
            // The first paint fills the rectangle and the second strokes its 1 px outline; both
            // turn yellow while IsSelected is true.
            return new List<SKPaint>{
                new SKPaint{
                    IsAntialias = true,
                    Style = SKPaintStyle.Fill,
                    Color = IsSelected ? ProfileViewStyles.SelectedTransparentYellow : ProfileViewStyles.BlueTransparent
                },
                new SKPaint{
                    IsAntialias = true,
                    Style = SKPaintStyle.Stroke,
                    Color = IsSelected ? ProfileViewStyles.SelectedYellow : ProfileViewStyles.Blue,
                    StrokeWidth =  1
                }
            };
        }

        public void OnDrag(SKPoint screenPoint, Point3D newPoint, Worksite worksite)
        {
            BorePath bore = worksite.SelectedBore;
            Point3D centerPoint = _parent.CenterPointOn(worksite.SelectedBore);
            // Outside the bore's X range the obstacle keeps both its X and its Z, and only Y
            // changes.
            if (newPoint.X > bore.Start.X && newPoint.X < bore.End.X)
            {
                // This must run before X is assigned, because UpdateCenterPointZ measures the drag
                // delta from the old centerPoint.X.
                UpdateCenterPointZ(newPoint.X, bore, centerPoint);
                centerPoint.X = newPoint.X;
            }
            // For example, a drag to Y = 200 stores 150, and a drag to -180 stores -150.
            centerPoint.Y = Math.Min(Math.Max(newPoint.Y, -150d), 150d);
            _parent.UpdateCenterPoint(bore, centerPoint);
        }

        /// <summary>
        /// Returns null when the obstacle does not intersect the bore and the only point when there
        /// is one. With two or more points it returns the one whose Z is nearest the center's Z.
        /// </summary>
        private Point3D GetIntersectionPointWithShortestZDeltaFromCenter(Point3D center, BorePath bore)
        {
            Point3D intersectionPoint = null;
            List<Point3D> intersections = ObstacleIntersection.GetObstacleIntersections(
                _parent, bore);
            if (intersections.Count() > 1)
            {
                intersectionPoint = GetPointWithShortestZDelta(intersections, center.Z);
            }
            else if (intersections.Count() == 1)
            {
                intersectionPoint = intersections.First();
            }
            return intersectionPoint;
        }

        /// <summary>
        /// Compares consecutive pairs and keeps the point with the smallest |baseZ - Z|. Ties go to
        /// the earlier point. For example, with baseZ 5 and Zs 1, 4, 9 it returns the point at Z 4.
        /// Fewer than two points return null.
        /// </summary>
        private Point3D GetPointWithShortestZDelta(List<Point3D> points, double baseZ)
        {
            Point3D minPoint = null;
            double closestDelta = double.PositiveInfinity;
            for(int indexPoint = 1; indexPoint < points.Count(); indexPoint++)
            {
                Point3D firstPoint = points[indexPoint-1];
                Point3D secondPoint = points[indexPoint];
                double firstDelta = baseZ - firstPoint.Z;
                double secondDelta = baseZ - secondPoint.Z;
                if(Math.Abs(firstDelta) > Math.Abs(secondDelta))
                {
                    if(Math.Abs(closestDelta) > Math.Abs(secondDelta))
                    {
                        closestDelta = secondDelta;
                        minPoint = secondPoint;
                    }
                }
                else
                {
                    if(Math.Abs(closestDelta) > Math.Abs(firstDelta))
                    {
                        closestDelta = firstDelta;
                        minPoint = firstPoint;
                    }
                }
            }
            return minPoint;
        }

        /// <summary>
        /// Moves the nearest intersection by the drag's X delta, reads the bore's Z there, and
        /// reapplies the obstacle's old Z offset from the bore. For example, with center X 10 and Z
        /// -3, intersection Z -2, a drag to X 12 and bore Z -2.5 at the shifted X, the center Z
        /// becomes -2.5 + (-3 - -2) = -3.5. With no intersection, Z stays as it was.
        /// </summary>
        private void UpdateCenterPointZ(double newPointX, BorePath bore, Point3D centerPoint)
        {
            Point3D boreIntersection = GetIntersectionPointWithShortestZDeltaFromCenter(centerPoint, bore);
            if (boreIntersection != null)
            {
                double delta = newPointX - centerPoint.X;
                boreIntersection.X += delta;
                double boreZAtNewX = bore.GetRodByRodZAtDistance(boreIntersection.X);
                centerPoint.Z = boreZAtNewX + (centerPoint.Z - boreIntersection.Z);
            }
        }

        /// <summary>
        /// Nothing is left to finish here, because each OnDrag call already stored the new center
        /// on the parent.
        /// </summary>
        public void OnDragRelease()
        {
        }

        public string Id() => _name;
    }
}
