// Stand-in for the MR.Gestures package: MR.Gestures.AbsoluteLayout, a Xamarin.Forms
// AbsoluteLayout that raises touch gesture events. There is no touch screen here, so the host's
// text screen feeds finger positions through RaiseDown / RaiseMove / RaiseUp, and the layout
// works out pan, pinch and rotation from them.
using System;
using Xamarin.Forms;

namespace MR.Gestures
{
    public class AbsoluteLayout : Xamarin.Forms.AbsoluteLayout
    {
        Point[] _start;
        bool _multiTouch;
        double _scale = 1;
        double _angle;

        public event EventHandler<DownUpEventArgs> Down;
        public event EventHandler<DownUpEventArgs> Up;
        public event EventHandler<PanEventArgs> Panning;
        public event EventHandler<PinchEventArgs> Pinching;
        public event EventHandler<PinchEventArgs> Pinched;
        public event EventHandler<RotateEventArgs> Rotating;
        public event EventHandler<RotateEventArgs> Rotated;

        /// <summary>Fingers touch the layout: starts a gesture and raises Down.</summary>
        public void RaiseDown(params Point[] touches)
        {
            _start = touches;
            _multiTouch = touches.Length > 1;
            _scale = 1;
            _angle = 0;
            Down?.Invoke(this, new DownUpEventArgs(touches));
        }

        /// <summary>
        /// Fingers move: raises Panning, and with two or more fingers Pinching and Rotating.
        /// A change in the number of fingers starts the gesture again from these positions.
        /// </summary>
        public void RaiseMove(params Point[] touches)
        {
            if (_start == null || _start.Length != touches.Length)
            {
                _start = touches;
            }
            _multiTouch |= touches.Length > 1;
            var startCenter = new DownUpEventArgs(_start).Center;
            var center = new DownUpEventArgs(touches).Center;
            Panning?.Invoke(this, new PanEventArgs(touches, new Point(center.X - startCenter.X, center.Y - startCenter.Y)));
            if (touches.Length > 1)
            {
                _scale = TotalScale(touches);
                _angle = TotalAngle(touches);
                Pinching?.Invoke(this, new PinchEventArgs(touches, _scale));
                Rotating?.Invoke(this, new RotateEventArgs(touches, _angle));
            }
        }

        /// <summary>
        /// Fingers leave the layout: ends a two-finger gesture with Pinched and Rotated (last
        /// scale and angle), then raises Up.
        /// </summary>
        public void RaiseUp(params Point[] touches)
        {
            if (_multiTouch)
            {
                Pinched?.Invoke(this, new PinchEventArgs(touches, _scale));
                Rotated?.Invoke(this, new RotateEventArgs(touches, _angle));
            }
            _start = null;
            _multiTouch = false;
            Up?.Invoke(this, new DownUpEventArgs(touches));
        }

        double TotalScale(Point[] touches)
        {
            double startSpread = _start[0].Distance(_start[1]);
            return startSpread == 0 ? 1 : touches[0].Distance(touches[1]) / startSpread;
        }

        double TotalAngle(Point[] touches)
        {
            double angle = Angle(touches) - Angle(_start);
            // Keep the turn within -180..180 degrees.
            return (angle + 540) % 360 - 180;
        }

        static double Angle(Point[] touches)
        {
            return Math.Atan2(touches[1].Y - touches[0].Y, touches[1].X - touches[0].X) * 180 / Math.PI;
        }
    }
}
