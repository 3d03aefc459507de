// Stand-in for the SkiaSharp.Views.Forms package: SKCanvasView, a Xamarin.Forms view drawn with
// SkiaSharp. There is no platform renderer here: InvalidateSurface paints at once into a real
// raster SKSurface of the view's size and keeps the picture, which the host can write as a PNG
// (SavePng). Touches come from the host's text screen through RaiseTouch.
using System;
using System.IO;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKCanvasView : View
    {
        // Size used while the view has not been laid out yet.
        const int DefaultWidth = 400;
        const int DefaultHeight = 300;

        public static readonly BindableProperty EnableTouchEventsProperty =
            BindableProperty.Create(nameof(EnableTouchEvents), typeof(bool), typeof(SKCanvasView), false);

        SKImage _image;

        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        public event EventHandler<SKTouchEventArgs> Touch;

        public bool EnableTouchEvents
        {
            get { return (bool)GetValue(EnableTouchEventsProperty); }
            set { SetValue(EnableTouchEventsProperty, value); }
        }

        /// <summary>Paints the view: raises PaintSurface on a fresh surface and keeps what was drawn.</summary>
        public void InvalidateSurface()
        {
            int width = Width > 0 ? (int)Math.Ceiling(Width) : DefaultWidth;
            int height = Height > 0 ? (int)Math.Ceiling(Height) : DefaultHeight;
            var info = new SKImageInfo(width, height);
            using (var surface = SKSurface.Create(info))
            {
                PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
                var old = _image;
                _image = surface.Snapshot();
                old?.Dispose();
            }
        }

        /// <summary>A canvas repaints when it gets a new size, as on a device when it first shows.</summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            InvalidateSurface();
        }

        /// <summary>The last painted picture, painting first if the view was never painted.</summary>
        internal SKImage Snapshot()
        {
            if (_image == null)
            {
                InvalidateSurface();
            }
            return _image;
        }

        /// <summary>Writes the last painted picture to a PNG file.</summary>
        public void SavePng(string path)
        {
            using (var data = Snapshot().Encode(SKEncodedImageFormat.Png, 100))
            using (var file = File.Create(path))
            {
                data.SaveTo(file);
            }
        }

        /// <summary>
        /// A touch at a canvas position. Raised only when EnableTouchEvents is on; returns whether
        /// a handler took it.
        /// </summary>
        public bool RaiseTouch(long id, SKTouchAction action, SKPoint location)
        {
            if (!EnableTouchEvents)
            {
                return false;
            }
            var args = new SKTouchEventArgs(id, action, location);
            Touch?.Invoke(this, args);
            return args.Handled;
        }
    }
}
