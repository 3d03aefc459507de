/*
 * A side-menu page whose list shows entries from a view model the page creates itself.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BorePlannerLite.ViewModels;
using Autofac;

namespace BorePlannerLite.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HamburgerMenuContent : ContentPage
    {
        

        public HamburgerMenuContent()
        {
            InitializeComponent();

            // Each page instance gets its own new view model, and the XAML list binds to its
            // Items.
            BindingContext = new HamburgerMenuContentViewModel();
        }
    }
}
