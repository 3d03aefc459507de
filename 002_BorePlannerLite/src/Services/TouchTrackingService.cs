using System.Collections.Generic;
using System.Linq;
using SkiaSharp;

namespace BorePlannerLite.Services
{
    /// <summary>
    /// Follows the fingers on the profile canvas, keeping each touch's current and previous
    /// location, so a move can be read as a pan (one finger) or a pinch (two fingers).
    /// </summary>
    public class TouchTrackingService
    {
        private readonly Dictionary<long, SKPoint> _current = new Dictionary<long, SKPoint>();
        private readonly Dictionary<long, SKPoint> _previous = new Dictionary<long, SKPoint>();
        private float _spread;
        private float _previousSpread;
        private double _gestureStartX;

        /// <summary>
        /// Records a touch's new location. When a second finger comes down the pinch starts: its
        /// centre X is kept and the spread between the two fingers is measured from there.
        /// </summary>
        public void Track(long id, SKPoint location)
        {
            var wasMultiTouch = IsMultiTouch();
            _previous[id] = _current.TryGetValue(id, out var last) ? last : location;
            _current[id] = location;

            if (!IsMultiTouch())
            {
                return;
            }

            var fingers = _current.Values.Take(2).ToList();
            var spread = SKPoint.Distance(fingers[0], fingers[1]);
            if (!wasMultiTouch)
            {
                _gestureStartX = (fingers[0].X + fingers[1].X) / 2;
                _spread = spread;
            }
            _previousSpread = _spread;
            _spread = spread;
        }

        public bool IsMultiTouch()
        {
            return _current.Count > 1;
        }

        /// <summary>
        /// The two-finger spread now over the spread at the previous Track: above 1 when the fingers
        /// move apart, below 1 when they close, 1 without a pinch.
        /// </summary>
        public float DeltaScale()
        {
            return _previousSpread > 0 ? _spread / _previousSpread : 1;
        }

        /// <summary>
        /// X of the point halfway between the two fingers when the pinch began.
        /// </summary>
        public double GestureStartX()
        {
            return _gestureStartX;
        }

        /// <summary>
        /// How far the touch moved in X since its previous Track; 0 for an unknown touch.
        /// </summary>
        public double DeltaX(long id)
        {
            return _current.TryGetValue(id, out var location) ? location.X - _previous[id].X : 0;
        }

        /// <summary>
        /// Forgets every touch, so the next press starts a new gesture.
        /// </summary>
        public void StopTracking()
        {
            _current.Clear();
            _previous.Clear();
            _spread = 0;
            _previousSpread = 0;
        }
    }
}
