// Stand-in for the Xamarin.Auth package: Xamarin.Auth.Presenters.OAuthLoginPresenter, which on a
// phone shows the sign-in page in a browser. Here the one free user of the sign-in service
// stand-in signs in at once: the service issues an authorization code and the redirect address
// carrying it is handed back to the authenticator. The environment variable SignInOutcomeVariable
// set to "cancel" or "error" makes the user cancel or the sign-in page fail instead; the page also
// fails to load on a device with no network. The page covers the app's page while it is shown:
// Closed tells the host that plays the phone when it has closed.
using System;
using Xamarin.Essentials;

namespace Xamarin.Auth.Presenters
{
    public class OAuthLoginPresenter
    {
        public const string SignInOutcomeVariable = "BOREPLANNER_SIGNIN";

        public static Action Closed { get; set; }

        public void Login(Authenticator authenticator)
        {
            SignIn(authenticator);
            Closed?.Invoke();
        }

        void SignIn(Authenticator authenticator)
        {
            var outcome = Environment.GetEnvironmentVariable(SignInOutcomeVariable);
            if (string.Equals(outcome, "cancel", StringComparison.OrdinalIgnoreCase))
            {
                Console.WriteLine("[sign-in] cancelled");
                authenticator.OnCancelled();
                return;
            }
            if (string.Equals(outcome, "error", StringComparison.OrdinalIgnoreCase) || Connectivity.NetworkAccess == NetworkAccess.None)
            {
                Console.WriteLine("[sign-in] the sign-in page failed to load");
                authenticator.OnError("The sign-in page failed to load.");
                return;
            }

            if (!(authenticator is OAuth2Authenticator oauth))
            {
                authenticator.OnError("Only OAuth 2 sign-in is served.");
                return;
            }

            Console.WriteLine("[sign-in] " + oauth.AuthorizeUrl + " : signed in as " + SignInService.UserMail);
            var code = SignInService.Authorize(oauth.ClientId, oauth.RedirectUrl);
            var separator = string.IsNullOrEmpty(oauth.RedirectUrl.Query) ? "?" : "&";
            oauth.OnPageLoading(new Uri(oauth.RedirectUrl.AbsoluteUri + separator + "code=" + Uri.EscapeDataString(code)));
        }
    }
}
