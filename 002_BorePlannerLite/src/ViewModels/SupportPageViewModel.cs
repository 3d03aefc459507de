using System;
using System.Windows.Input;
using BorePlannerLite.Services;
using BorePlannerLite.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BorePlannerLite.ViewModels
{
    /// <summary>
    /// The "About" page: app version, copyright, and the links to the dealer locator, manual,
    /// privacy policy, licence agreement and support e-mail.
    /// </summary>
    public class SupportPageViewModel : BaseViewModel
    {
        /// <summary>
        /// The copyright line shown on the sign-in, home and support pages.
        /// </summary>
        public static readonly string CopyrightNotice = $"© {DateTime.Now.Year} Calrivio Manufacturing Company";

        public SupportPageViewModel(string appVersion, IConfiguration configuration)
        {
            // The page appends the user's tier letter to this text.
            BorePlanVersion = $"Version {appVersion} ";
            ManualUrl = configuration.MANUAL_URL;

            UrlCommand = new Command<string>(async url => await Browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred));
            EmailCommand = new Command<string>(async address => await Email.ComposeAsync(new EmailMessage { To = { address } }));
            EndUserCommand = new Command(async () => await Application.Current.MainPage.Navigation.PushModalAsync(new EulaReadonlyPage()));
        }

        public string BorePlanVersion { get; }

        public string Copyright => CopyrightNotice;

        public string ManualUrl { get; }

        /// <summary>Opens the URL given as parameter in the browser.</summary>
        public ICommand UrlCommand { get; }

        /// <summary>Starts an e-mail to the address given as parameter.</summary>
        public ICommand EmailCommand { get; }

        /// <summary>Shows the licence agreement read-only, modally.</summary>
        public ICommand EndUserCommand { get; }
    }
}
