/*
 * Screen marker for one topography point, drawn as a green 10-pixel circle that turns yellow when
 * selected. Dragging it updates the matching model point on the selected bore through
 * UpdateTopographyPoint. The new height is taken relative to the bore's start elevation, and
 * horizontal movement is held back by a snap that OnDragRelease re-arms.
 */
using System;
using System.Collections.Generic;
using SkiaSharp;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.ProfileView
{
    public class TopographyPoint : BaseProfileViewItem, IDraggable, IOvalSymbol, ISelectable, IProfileViewItem
    {
        private readonly int _index;
        private readonly int _radius = 10;
        private Models.TopographyPoint _parent;
        /// <summary>
        /// Keeps X locked while the drag stays within 25 pixels sideways of the marker. It is
        /// cleared once the pointer leaves that zone and reset on release.
        /// </summary>
        private bool _xSnap = true;

        public bool IsSelected { get; set; }

        public TopographyPoint(SKPoint point, int index, Models.TopographyPoint parent)
        {
            _index = index;
            _parent = parent;
            Point = point;
        }

        public bool InHitArea(SKPoint hit)
        {
            var hitPadding = _radius + 10;
            return InArea(hit.X, Point.X, hitPadding) && InArea(hit.Y, Point.Y, hitPadding);
        }

        public string Name()
        {
            return $"TopographyPoint{_index}";
        }

        public string Id()
        {
            return _parent.Id;
        }

        public object GetBoreItemParent()
        {
            return _parent;
        }

        public IEnumerable<OvalData> Shapes()
        {
            SKPaint symbolPaint = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                StrokeWidth = 2,
                IsAntialias = true,
                Color = IsSelected ? ProfileViewStyles.SelectedYellow : ProfileViewStyles.Green
            };
            SKPaint paint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = IsSelected ? ProfileViewStyles.SelectedTransparentYellow : SKColors.Transparent
            };

            // The outline is listed before the fill, and the fill is transparent unless the marker
            // is selected.
            return new List<OvalData>
            {
                new OvalData(Point, _radius, _radius, symbolPaint ),
                new OvalData(Point, _radius, _radius, paint )
            };
        }

        public void OnDrag(SKPoint screenPoint, Point3D newPoint, Worksite worksite)
        {
            // A topography point at bore X 0 only ever moves vertically. Other points keep their X
            // until the pointer moves more than 25 pixels sideways from the drawn marker. After
            // that, X follows the pointer for the rest of the drag.
            var x = _parent.RelativeBorePoint.X;
            var useTopoDrag = x == 0;
            var useXSnap = _xSnap && Math.Abs(screenPoint.X - Point.X) <= 25;
            if (!useTopoDrag && !useXSnap)
            {
                x = newPoint.X;
                _xSnap = false;
            }

            // Height relative to the bore start elevation is limited to ±150 before it becomes an
            // absolute elevation. For example, a start elevation of 100 and a drag to 180 stores
            // 250.
            double y = Math.Max(-150, newPoint.Y);
            y = Math.Min(150, y);
            var elevation = worksite.SelectedBore.StartElevation + y;
            worksite.SelectedBore.UpdateTopographyPoint(_parent, x, elevation);
        }
        public void OnDragRelease()
        {
            _xSnap = true;
        }
    }
}
