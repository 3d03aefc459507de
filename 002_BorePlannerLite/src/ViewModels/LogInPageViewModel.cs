using System.Windows.Input;
using BorePlannerLite.Views;
using Xamarin.Forms;

namespace BorePlannerLite.ViewModels
{
    /// <summary>
    /// The sign-in page: its copyright line, which opens the support page.
    /// </summary>
    public class LogInPageViewModel : BaseViewModel
    {
        public LogInPageViewModel()
        {
            SupportCommand = new Command(async () => await Application.Current.MainPage.Navigation.PushModalAsync(new SupportPage()));
        }

        public string Copyright => SupportPageViewModel.CopyrightNotice;

        /// <summary>Opens the support page modally.</summary>
        public ICommand SupportCommand { get; }
    }
}
