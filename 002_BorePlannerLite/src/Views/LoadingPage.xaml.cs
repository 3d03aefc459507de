/*
 * Decides at startup whether the user may enter the app, after first wiping stored credentials on
 * a fresh install. With network access it fetches an OAuth response and validates it. Without a
 * response it falls back to a limited number of offline logins: it checks a stored token expiry
 * against a time-to-live and restores the last known tier from secure storage. Authorized users go
 * to the legal page the navigation service picks; others get the login page inserted beneath this
 * one before the stack is popped to the root.
 */
using Autofac;
using BorePlannerLite.Services;
using System;
using System.Runtime.CompilerServices;
using Galrinor.BoreAssist.Enums;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.Services;
using Xamarin.Auth;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BorePlannerLite.Views
{
    public partial class LoadingPage : ContentPage
    {
        /// <summary>
        /// Secure storage keys shared by the offline check and the first-launch cleanup.
        /// </summary>
        private const string TOKENEXPIRATION = "TokenExpiration";
        private const string TIMETOLIVE = "TimeToLive";
        private const string OFFLINELOGINS = "OfflineLogins";

        private readonly IConfiguration configuration;
        private readonly NavigationService navigationService = new NavigationService();

        public LoadingPage()
        {
            configuration = DependencyService.Resolve<IConfiguration>();

            InitializeComponent();

            Spinner.Scale = DeviceInfo.Platform == DevicePlatform.iOS ? 2 : 1;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            HandleFirstApplicationLaunch();

            // Stays null when there is no network access, which sends control into the offline
            // branch below.
            Response response = null;
            if (Connectivity.NetworkAccess != NetworkAccess.None)
            {
                response = await AuthenticationState.GetOAuthResponse();
            }
            bool authorized = await AuthenticationState.Validate(response);

            if (response is null)
            {
                //Check if user still legally has offline access to application
                int.TryParse(await SecureStorage.GetAsync(OFFLINELOGINS), out int offlineLogins);
                if (offlineLogins < int.Parse(configuration.OFFLINE_LOGIN_ALLOWANCE))
                {
                    UserTier userTier = default;
                    DateTime now = DateTime.UtcNow;
                    string then = await SecureStorage.GetAsync(TOKENEXPIRATION);
                    string timeToLive = await SecureStorage.GetAsync(TIMETOLIVE);
                    if (then != null && timeToLive != null)
                    {
                        DateTime expired = DateTime.Parse(then);
                        TimeSpan session = expired - now;
                        // Passes only if the token has not expired and the time left is shorter
                        // than the time-to-live. For example, an expiry 10 minutes away with a
                        // 3600-second time-to-live passes. If either key is missing, authorized
                        // keeps the value from Validate.
                        authorized = now < expired && session < TimeSpan.FromSeconds(double.Parse(timeToLive));
                    }

                    string lastKnowntierString = await SecureStorage.GetAsync("LastKnownTier");
                    if (lastKnowntierString != null && int.TryParse(lastKnowntierString, out int lastKnownTier))
                    {
                        userTier = (UserTier)lastKnownTier;
                    }

                    // Offline users get only a tier. It is the enum default when no valid stored
                    // value exists.
                    AuthenticationState.UserInformation = new UserInformation(userTier, null, null, null, null);

                    // The count rises on every offline start within the allowance, whether or not
                    // the expiry check passed.
                    offlineLogins++;
                    await SecureStorage.SetAsync(OFFLINELOGINS, offlineLogins.ToString());
                }
            }
            else if (authorized)
            {
                // A validated online session restores the full offline allowance.
                await SecureStorage.SetAsync(OFFLINELOGINS, "0");
            }


            if (authorized)
            {
                await navigationService.NavigateToCorrectLegalPage(this);
            }
            else
            {
                Application.Current.MainPage.Navigation.InsertPageBefore(new LogInPage(), this);
                await Application.Current.MainPage.Navigation.PopToRootAsync();
            }
        }

        private void HandleFirstApplicationLaunch()
        {
            //Log out existing user after a fresh install
            if (!Preferences.ContainsKey("IsFirstApplicationLaunch") || Preferences.Get("IsFirstApplicationLaunch", true))
            {
                // Removes every key this page reads, so the first start after install cannot reuse
                // old credentials.
                SecureStorage.Remove("boreplan");
                SecureStorage.Remove(TOKENEXPIRATION);
                SecureStorage.Remove(TIMETOLIVE);
                SecureStorage.Remove(OFFLINELOGINS);
                SecureStorage.Remove("LastKnownTier");
                // Setting the flag to false makes this cleanup run only until the flag is stored.
                Preferences.Set("IsFirstApplicationLaunch", false);
            }
        }
    }
}
