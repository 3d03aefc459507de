/*
 * Code-behind for a read-only licence page whose Close button handler dismisses the page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BorePlannerLite.Views
{
    public partial class EulaReadonlyPage : ContentPage
    {
        public EulaReadonlyPage()
        {
            InitializeComponent();
        }

        async void Close(object sender, System.EventArgs e)
        {
            // Pops the topmost modal page from the app's main page navigation.
            await Application.Current.MainPage.Navigation.PopModalAsync();
        }

    }
}
