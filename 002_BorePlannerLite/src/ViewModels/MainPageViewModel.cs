using System.Windows.Input;
using BorePlannerLite.Views;
using Xamarin.Forms;

namespace BorePlannerLite.ViewModels
{
    /// <summary>
    /// The home page: its copyright line, which opens the support page.
    /// </summary>
    public class MainPageViewModel : BaseViewModel
    {
        public MainPageViewModel()
        {
            SupportCommand = new Command(async () => await Navigation.PushModalAsync(new SupportPage()));
        }

        /// <summary>The navigation of the page the view model belongs to.</summary>
        public INavigation Navigation { get; set; }

        public string Copyright => SupportPageViewModel.CopyrightNotice;

        /// <summary>Opens the support page modally.</summary>
        public ICommand SupportCommand { get; }
    }
}
