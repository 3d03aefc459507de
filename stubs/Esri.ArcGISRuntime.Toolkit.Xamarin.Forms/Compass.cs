// Stands in for the Esri ArcGIS Runtime Toolkit compass for Xamarin.Forms
// (Esri.ArcGISRuntime.Toolkit.Xamarin.Forms.Compass). It draws nothing and is not bound to a map
// view: it holds the heading the app gives it and the auto-hide setting, and asks the layout for
// the toolkit's default size so it has bounds to be tapped in.
using Xamarin.Forms;

namespace Esri.ArcGISRuntime.Toolkit.Xamarin.Forms
{
    public class Compass : View
    {
        private const double DefaultSize = 30;

        /// <summary>The map's rotation in degrees that the needle shows.</summary>
        public double Heading { get; set; }

        public bool AutoHide { get; set; } = true;

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            return new SizeRequest(new Size(DefaultSize, DefaultSize));
        }
    }
}
