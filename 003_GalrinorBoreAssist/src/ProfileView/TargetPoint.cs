/*
 * Screen marker for one bore target point, drawn as a 10-pixel circle and hit-tested on a padded
 * box. Dragging it writes the new position back to the selected bore, which reorders its targets.
 * On release, the bore's topography is adjusted to cover all bore points.
 */
using System;
using System.Collections.Generic;
using SkiaSharp;
using Galrinor.BoreAssist.Models;

namespace Galrinor.BoreAssist.ProfileView
{
    public class TargetPoint : BaseProfileViewItem, IDraggable, IOvalSymbol, ISelectable, IProfileViewItem
    {
        private readonly int _index;
        private readonly int _radius = 10;
        private readonly Models.TargetPoint _parent;
        /// <summary>
        /// Bore from the last drag, kept so OnDragRelease can adjust its topography; it stays null
        /// until OnDrag runs.
        /// </summary>
        private BorePath bore;

        public bool IsSelected { get; set; }

        public TargetPoint(SKPoint point, int index, Models.TargetPoint parent)
        {
            _index = index;
            _parent = parent;
            Point = point;
        }

        public bool InHitArea(SKPoint hit)
        {
            // Padding of radius plus 10, which is 20 pixels on each axis.
            var hitPadding = _radius + 10;
            return InArea(hit.X, Point.X, hitPadding) && InArea(hit.Y, Point.Y, hitPadding);
        }

        public string Name()
        {
            return $"TargetPoint{_index}";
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
                Color = IsSelected ? ProfileViewStyles.SelectedYellow : ProfileViewStyles.Black
            };
            SKPaint paint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = IsSelected ? ProfileViewStyles.SelectedTransparentYellow : ProfileViewStyles.BlackTransparent
            };

            // The translucent fill is listed before the outline. Both turn yellow while the marker
            // is selected.
            return new List<OvalData>
            {
                new OvalData(Point, _radius, _radius, paint ),
                new OvalData(Point, _radius, _radius, symbolPaint ),
            };
        }

        public void OnDrag(SKPoint screenPoint, Point3D newPoint, Worksite worksite)
        {
            bore = worksite.SelectedBore;
            // Height is clamped between -150 and the ground height at the new X, so a target
            // cannot be dragged above the surface. Z is kept from the model point.
            newPoint.Y = Math.Min(Math.Max(newPoint.Y, -150), bore.GetTopographyHeight(newPoint.X));
            newPoint.Z = _parent.Z;
            
            bore.MoveTargetAndSort(_parent, newPoint);
        }

        public void OnDragRelease()
        {
            bore?.AdjustTopographyToCoverAllBorePoints();
        }

        public string Id()
        {
            return _parent.Id.ToString();
        }
    }
}
