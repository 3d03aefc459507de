// Stand-in for the SkiaSharp.Views.Forms package: SKTouchAction and SKTouchEventArgs, one touch
// on an SKCanvasView.
using System;

namespace SkiaSharp.Views.Forms
{
    public enum SKTouchAction
    {
        Pressed,
        Moved,
        Released
    }

    public class SKTouchEventArgs : EventArgs
    {
        public SKTouchEventArgs(long id, SKTouchAction type, SKPoint location)
        {
            Id = id;
            ActionType = type;
            Location = location;
        }

        /// <summary>Finger id, the same from press to release.</summary>
        public long Id { get; }

        public SKTouchAction ActionType { get; }

        /// <summary>Position on the canvas, in canvas pixels.</summary>
        public SKPoint Location { get; }

        /// <summary>Set by a handler that took the touch.</summary>
        public bool Handled { get; set; }
    }
}
