/*
 * Wraps a SkiaSharp point as a rod position for the profile view. The point is set once in the
 * constructor and is read-only after that.
 */
using SkiaSharp;

namespace Galrinor.BoreAssist.Models
{
    public class ProfileViewRodPoint
    {
        private readonly SKPoint _location;

        public SKPoint Location
        {
            get { return _location; }
        }

        public ProfileViewRodPoint(SKPoint location)
        {
            _location = location;
        }
    }
}
