/*
 * Checks start-up and sign-in through a scripted session, reading tokens and counters back from
 * SecureStorage. A fresh start shows the sign-in page; signing in leads to the licence agreement.
 * A restart that keeps its data resumes at the disclaimer, and offline restarts are counted up to
 * a limit. An expired token also sends the user back to sign-in.
 */
using System;
using System.Globalization;
using System.IO;
using BorePlannerLite.Host;
using BorePlannerLite.Views;
using Galrinor.BoreAssist.Enums;
using Xamarin.Essentials;
using Xunit;

namespace BorePlannerLite.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartShowsSignInAndSignInGoesToLicenceAgreementAsBaseUser()
        {
            var session = AppSession.Start();
            Assert.IsType<LogInPage>(Screen.CurrentPage());
            // Signing in stores a token, resets the offline start counter to "0" and stores an
            // expiry time later than now.
            session.Do("tap LOG IN");
            Assert.IsType<EulaPage>(Screen.CurrentPage());
            Assert.Equal(UserTier.Base, AuthenticationState.UserInformation.UserTier);
            Assert.NotNull(SecureStorage.GetAsync("boreplan").Result);
            Assert.Equal("0", SecureStorage.GetAsync("OfflineLogins").Result);
            Assert.True(DateTime.Parse(SecureStorage.GetAsync("TokenExpiration").Result) > DateTime.UtcNow);
        }

        [Fact]
        public void AcceptingTheDisclaimerOpensHomeWithItsThreeButtons()
        {
            // An empty step reads the current screen without acting.
            var screen = AppSession.Home().Do("");
            Assert.IsType<MainPage>(Screen.CurrentPage());
            Assert.Contains("CREATE A NEW BORE PLAN", screen);
            Assert.Contains("MANAGE EXISTING PLANS", screen);
            Assert.Contains("RIG SETUP AND SETTINGS", screen);
        }

        [Fact]
        public void RestartRestoresTheSessionOfflineStartsAndSignInAreRefusedPastTheAllowanceAndSoIsAnExpiredToken()
        {
            AppSession.Home();
            // freshData false keeps the stored session, so the restart skips sign-in.
            AppSession.Start(freshData: false);
            Assert.IsType<DisclaimerPage>(Screen.CurrentPage());

            Environment.SetEnvironmentVariable(StandInSettings.NetworkAccessVariable, "None");
            // Three offline starts are accepted, and each raises the stored counter by one.
            for (int start = 1; start <= 3; start++)
            {
                Session.Start(null, 60);
                Assert.IsType<DisclaimerPage>(Screen.CurrentPage());
                Assert.Equal(start.ToString(), SecureStorage.GetAsync("OfflineLogins").Result);
            }
            // The fourth offline start goes to sign-in instead.
            var session = Session.Start(null, 60);
            Assert.IsType<LogInPage>(Screen.CurrentPage());
            var screen = session.Do("tap LOG IN"); // the sign-in page does not load offline; LOG IN is enabled again
            // A failed offline sign-in leaves the counter at 3 and the page unchanged.
            Assert.Equal(("3", typeof(LogInPage)), (SecureStorage.GetAsync("OfflineLogins").Result, Screen.CurrentPage().GetType()));
            Assert.Contains("[LOG IN] (LogInButton)\n", screen.Replace("\r", ""));
            Assert.Contains("[alert] ERROR: The sign-in page failed to load.", screen);
            session.Do("answer OK");

            AppSession.Start(freshData: false);
            Assert.IsType<DisclaimerPage>(Screen.CurrentPage());
            // The stored expiry is set one minute in the past.
            SecureStorage.SetAsync("TokenExpiration", DateTime.UtcNow.AddMinutes(-1).ToString(CultureInfo.CurrentCulture)).Wait();
            Environment.SetEnvironmentVariable(StandInSettings.NetworkAccessVariable, "None");
            Session.Start(null, 60);
            Assert.IsType<LogInPage>(Screen.CurrentPage());
        }
    }
}
