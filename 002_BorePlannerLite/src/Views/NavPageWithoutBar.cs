using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BorePlannerLite.Views
{
    /// <summary>
    /// Override of the <see cref="NavigationPage"/> that hides the navigation bar
    /// </summary>
    /// <remarks>This class extends the base <see href="https://docs.microsoft.com/en-us/dotnet/api/xamarin.forms.navigationpage?view=xamarin-forms">NavigationPage</see></remarks>
    public class NavPageWithoutBar : NavigationPage
    {
        /// <summary>
        /// Specialized version of navigation page that hides the navigation bar
        /// </summary>
        /// <param name="root">The root page</param>
        public NavPageWithoutBar(Page root)
            : base(root)
        {
            // A navigation page shows the bar its current page asks for: it is turned off on the
            // root, and on this page itself for a navigation page it is pushed into. Pages pushed
            // inside the detail stack keep their own bar setting.
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(root, false);
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
