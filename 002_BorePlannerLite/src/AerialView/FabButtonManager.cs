/*
 * Builds round image buttons and places them in an absolute layout, one on each side of a screen
 * point, each 60 units square.
 */
using Esri.ArcGISRuntime.Geometry;
using Esri.ArcGISRuntime.UI;
using Galrinor.BoreAssist.AerialView.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BorePlannerLite.AerialView
{
    public static class FabButtonManager
    {
        static readonly int buttonSize = 60;
        public static void AddAsLeftButton(Point2D point, ImageButton button, AbsoluteLayout parent)
        {
            // With the point at (200,100), the left button spans x 110 to 170 and the right one x
            // 230 to 290. Both span y 70 to 130, leaving a 60-unit gap centred on the point.
            // buttonSize / 2 is integer division, which is exactly 30 here.
            double xPoint = point.X - buttonSize * 1.5;
            double yPoint = point.Y - buttonSize / 2;

            AbsoluteLayout.SetLayoutBounds(button,
                new Xamarin.Forms.Rectangle(xPoint, yPoint, buttonSize, buttonSize));

            parent.Children.Add(button);
        }

        public static void AddAsRightButton(Point2D point, ImageButton button, AbsoluteLayout parent)
        {
            double xPoint = point.X + buttonSize / 2;
            double yPoint = point.Y - buttonSize / 2;

            AbsoluteLayout.SetLayoutBounds(button,
                new Xamarin.Forms.Rectangle(xPoint, yPoint, buttonSize, buttonSize));

            parent.Children.Add(button);
        }

        public static ImageButton CreateButton(string automationId, string filename)
        {
            ImageButton newButton = new ImageButton()
            {
                AutomationId = automationId,
                BackgroundColor = Color.FromHex("#FFC424"),
                CornerRadius = buttonSize / 2,
                Aspect = Aspect.AspectFit,
                Source = filename,
                HeightRequest = buttonSize,
                WidthRequest = buttonSize,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            return newButton;
        }
    }
}
