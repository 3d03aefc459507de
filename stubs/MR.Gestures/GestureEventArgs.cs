// Stand-in for the MR.Gestures package: the gesture event argument types
// (DownUpEventArgs, PanEventArgs, PinchEventArgs, RotateEventArgs) with the members
// AerialBorePathView reads.
using System;
using System.Linq;
using Xamarin.Forms;

namespace MR.Gestures
{
    public class BaseGestureEventArgs : EventArgs
    {
        public BaseGestureEventArgs(Point[] touches)
        {
            Touches = touches ?? new Point[0];
        }

        /// <summary>Positions of the fingers on the view.</summary>
        internal Point[] Touches { get; }

        public int NumberOfTouches => Touches.Length;

        /// <summary>Mean position of the touches.</summary>
        public Point Center => Touches.Length == 0
            ? Point.Zero
            : new Point(Touches.Average(t => t.X), Touches.Average(t => t.Y));
    }

    public class DownUpEventArgs : BaseGestureEventArgs
    {
        public DownUpEventArgs(Point[] touches) : base(touches) { }
    }

    public class PanEventArgs : BaseGestureEventArgs
    {
        public PanEventArgs(Point[] touches, Point totalDistance) : base(touches)
        {
            TotalDistance = totalDistance;
        }

        /// <summary>Movement of the centre since the gesture began.</summary>
        public Point TotalDistance { get; }
    }

    public class PinchEventArgs : BaseGestureEventArgs
    {
        public PinchEventArgs(Point[] touches, double totalScale) : base(touches)
        {
            TotalScale = totalScale;
        }

        /// <summary>Finger spread relative to the gesture start (1 at the start).</summary>
        public double TotalScale { get; }
    }

    public class RotateEventArgs : BaseGestureEventArgs
    {
        public RotateEventArgs(Point[] touches, double totalAngle) : base(touches)
        {
            TotalAngle = totalAngle;
        }

        /// <summary>Turn of the line between the first two fingers since the gesture began, in degrees.</summary>
        public double TotalAngle { get; }
    }
}
