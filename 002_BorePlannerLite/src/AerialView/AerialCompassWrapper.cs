/*
 * Gives the aerial view a narrow handle on the toolkit compass. It can test whether a screen point
 * lands on the compass's bounds, and it can read or set the compass heading, where 0 is north.
 */
using Esri.ArcGISRuntime.Toolkit.Xamarin.Forms;
using Xamarin.Forms;

namespace BorePlannerLite.AerialView
{
    public class AerialCompassWrapper
    {
        private readonly Compass compass;

        public AerialCompassWrapper(Compass compass)
        {
            this.compass = compass;
        }

        public bool Contains(Point center)
        {
            // X and Y are the compass's position within its parent, so the point must be given in
            // the parent layout's coordinates.
            var rect = new Rectangle(compass.X, compass.Y, compass.Width, compass.Height);
            return rect.Contains(center);
        }

        public double GetRotationToNorth()
        {
            return compass.Heading;
        }

        public void ResetToNorth()
        {
            compass.Heading = 0;
        }

        public void SetHeading(double currentRotation)
        {
            compass.Heading = currentRotation;
        }
    }
}
