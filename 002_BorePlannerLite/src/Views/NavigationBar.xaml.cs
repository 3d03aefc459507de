/*
 * The app's own top bar (pages hide the platform one): an image button on the left, whose Clicked
 * the page subscribes (back or open the side menu), and a title with an optional second line.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BorePlannerLite.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NavigationBar : ContentView
    {
        public NavigationBar()
        {
            InitializeComponent();
        }

        public string PrimaryLabelText
        {
            get => PrimaryLabel.Text;
            set => PrimaryLabel.Text = value;
        }

        public string SecondaryLabelText
        {
            get => SecondaryLabel.Text;
            set => SecondaryLabel.Text = value;
        }

        /// <summary>
        /// The second line stays hidden until this is set.
        /// </summary>
        public bool HasSecondaryText
        {
            get => SecondaryLabel.IsVisible;
            set => SecondaryLabel.IsVisible = value;
        }

        /// <summary>
        /// Image name of the action button, e.g. "back_arrow" or "hamburger".
        /// </summary>
        public string ButtonSource
        {
            get => (ActionButton.Source as FileImageSource)?.File;
            set => ActionButton.Source = value;
        }

        /// <summary>
        /// The bar opens no tray of its own, so there is nothing to close.
        /// </summary>
        public void CloseTray()
        {
        }
    }
}
