/*
 * Runs the sign-in screen. Pressing the log-in button starts an OAuth2 flow built from
 * configuration values. When it completes, the returned account and token lifetime go into secure
 * storage, the response is validated, and the page navigates on. Both event handlers unsubscribe
 * from the authenticator that raised them, so each press wires up a fresh authenticator.
 * OnSizeAllocated sizes the centred button container according to orientation.
 */
using System;
using Autofac;
using BorePlannerLite.Services;
using BorePlannerLite.ViewModels;
using Newtonsoft.Json;
using Xamarin.Auth;
using Xamarin.Auth.Presenters;
using Xamarin.Essentials;

namespace BorePlannerLite.Views
{
    public partial class LogInPage
    {
        /// <summary>
        /// EXPIRES_IN is looked up in the returned account properties. The other three constants
        /// are keys in SecureStorage.
        /// </summary>
        private const string EXPIRES_IN = "expires_in";
        private const string TOKENEXPIRATION = "TokenExpiration";
        private const string TIMETOLIVE = "TimeToLive";
        private const string OFFLINELOGINS = "OfflineLogins";
        private readonly IConfiguration configuration;
        private LogInPageViewModel viewModel;
        private NavigationService navigationService = new NavigationService();

        public LogInPage()
        {
            InitializeComponent();
            configuration = Xamarin.Forms.DependencyService.Resolve<IConfiguration>();
            viewModel = new LogInPageViewModel();

            BindingContext = viewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            LogInButton.IsEnabled = true;
        }

        private void LogIn_Pressed(object sender, EventArgs e)
        {
            // Only OnAppearing turns the button back on, so it stays off after this press until
            // the page appears again.
            LogInButton.IsEnabled = false;
            var clientId = configuration.OAUTH_CLIENTID;
            var clientSecret = configuration.OAUTH_CLIENTSECRET;

            // Initiate OAuth login
            OAuth2Authenticator authenticator = new OAuth2Authenticator(
                clientId,
                clientSecret,
                "openid roles profile",
                new Uri(configuration.OAUTH_AUTH_URI),
                new Uri(configuration.OAUTH_CALLBACK_URI),
                new Uri(configuration.OAUTH_TOKEN_URI),
                null, 
                true);

            authenticator.Completed += OnAuthCompleted;
            authenticator.Error += OnAuthError;

            // The authenticator is published through the shared AuthenticationState before the
            // presenter opens the login UI.
            AuthenticationState.Authenticator = authenticator;

            var presenter = new OAuthLoginPresenter();
            presenter.Login(authenticator);
        }

        private async void CreateAccount_Pressed(object sender, EventArgs e)
        {
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(new CreateAccount());
        }

        async void OnAuthCompleted(object sender, AuthenticatorCompletedEventArgs e)
        {
            var authenticator = sender as OAuth2Authenticator;
            if (authenticator != null)
            {
                // Unsubscribing both events means this authenticator can notify the page only
                // once.
                authenticator.Completed -= OnAuthCompleted;
                authenticator.Error -= OnAuthError;
            }

            if (e.IsAuthenticated)
            {
                if (e.Account != null && e.Account.Properties.ContainsKey(EXPIRES_IN))
                {
                    await SecureStorageAccountStore.SaveAsync(e.Account, "boreplan");
                    // expires_in is read as whole seconds. For example, "3600" sets
                    // TokenExpiration to one hour past the current UTC time and TimeToLive to
                    // "3600".
                    int timeToLive = int.Parse(e.Account.Properties[EXPIRES_IN]);
                    var expiration = DateTime.UtcNow;
                    expiration = expiration.AddSeconds(timeToLive);
                    await SecureStorage.SetAsync(TOKENEXPIRATION, expiration.ToString());
                    await SecureStorage.SetAsync(TIMETOLIVE, timeToLive.ToString());
                    // The offline login counter is reset to "0" after every online login that
                    // returns an expiry.
                    await SecureStorage.SetAsync(OFFLINELOGINS, "0");
                }

                // Validation and navigation run whenever authentication succeeded, even if no
                // expires_in was returned and nothing was stored above.
                await AuthenticationState.Validate(await AuthenticationState.GetOAuthResponse());
                await navigationService.NavigateToCorrectLegalPage(this);
            }
            else
            {
                // The user cancelled
                await DisplayAlert("ERROR", "Unable to retrieve user information. Please try again.", "OK");
            }
        }

        async void OnAuthError(object sender, AuthenticatorErrorEventArgs e)
        {
            var authenticator = sender as OAuth2Authenticator;

            if (authenticator != null)
            {
                authenticator.Completed -= OnAuthCompleted;
                authenticator.Error -= OnAuthError;
            }

            // The authenticator's own error text is shown unchanged.
            await DisplayAlert("ERROR", e.Message, "OK");
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // In portrait the height is height/0.25 capped at 200. Since that is four times the
            // page height, the cap applies for any height above 50.
            if (width < height)
            {
                Xamarin.Forms.AbsoluteLayout.SetLayoutBounds(MainButtonsContainer, new Xamarin.Forms.Rectangle(0.5, 0.5, 250, Math.Min(height / 0.25, 200)));
                Xamarin.Forms.AbsoluteLayout.SetLayoutFlags(MainButtonsContainer, Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional);
                return;
            }

            // In landscape, a height above 750 gives a quarter of the page height, so 800 gives
            // 200. Otherwise height/0.35 is capped at 135, so 400 gives 135.
            double containerHeight = height > 750 ? height * 0.25 : Math.Min(height / 0.35, 135);
            Xamarin.Forms.AbsoluteLayout.SetLayoutBounds(MainButtonsContainer, new Xamarin.Forms.Rectangle(0.5, 0.5, 250, containerHeight));
            // PositionProportional centres the container at 0.5, 0.5 while its width and height
            // stay absolute.
            Xamarin.Forms.AbsoluteLayout.SetLayoutFlags(MainButtonsContainer, Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional);
        }
    }
}
