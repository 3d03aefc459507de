// Stand-in for the Xamarin.Auth package: Authenticator and OAuth2Authenticator with their
// Completed and Error events. The authorization-code flow runs against the in-process sign-in
// service stand-in (SignInService): the login presenter hands the redirect back through
// OnPageLoading, as a phone's platform callback would, and the code is exchanged for tokens there.
// OnCancelled and OnError stay public, so the cancel and error paths can be taken.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Auth
{
    public delegate Task<string> GetUsernameAsyncFunc(IDictionary<string, string> accountProperties);

    public class AuthenticatorCompletedEventArgs : EventArgs
    {
        public AuthenticatorCompletedEventArgs(Account account)
        {
            Account = account;
        }

        public bool IsAuthenticated => Account != null;

        public Account Account { get; }
    }

    public class AuthenticatorErrorEventArgs : EventArgs
    {
        public AuthenticatorErrorEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }

    public abstract class Authenticator
    {
        public event EventHandler<AuthenticatorCompletedEventArgs> Completed;

        public event EventHandler<AuthenticatorErrorEventArgs> Error;

        public virtual void OnSucceeded(Account account) =>
            Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(account));

        /// <summary>The user left the sign-in page: Completed is raised with no account.</summary>
        public virtual void OnCancelled() =>
            Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(null));

        public virtual void OnError(string message) =>
            Error?.Invoke(this, new AuthenticatorErrorEventArgs(message));
    }

    public class OAuth2Authenticator : Authenticator
    {
        readonly GetUsernameAsyncFunc getUsernameAsync;

        public OAuth2Authenticator(string clientId, string clientSecret, string scope, Uri authorizeUrl,
            Uri redirectUrl, Uri accessTokenUrl, GetUsernameAsyncFunc getUsernameAsync = null,
            bool isUsingNativeUI = false)
        {
            ClientId = clientId;
            AuthorizeUrl = authorizeUrl;
            RedirectUrl = redirectUrl;
            this.getUsernameAsync = getUsernameAsync;
        }

        public string ClientId { get; }
        public Uri AuthorizeUrl { get; }
        public Uri RedirectUrl { get; }

        /// <summary>
        /// A page of the sign-in flow is loading. When it is the redirect address, its "code" is
        /// exchanged for tokens (Completed) or its "error" is reported (Error); other pages belong
        /// to the sign-in site and are left alone.
        /// </summary>
        public virtual async void OnPageLoading(Uri url)
        {
            if (RedirectUrl == null || !url.AbsoluteUri.StartsWith(RedirectUrl.AbsoluteUri, StringComparison.Ordinal))
                return;

            var query = ParseQuery(url.Query);
            if (query.TryGetValue("error", out var error))
            {
                OnError(error);
                return;
            }
            if (!query.TryGetValue("code", out var code))
            {
                OnError("The sign-in redirect holds no authorization code.");
                return;
            }

            var properties = SignInService.ExchangeCode(code, ClientId, RedirectUrl);
            if (properties == null)
            {
                OnError("invalid_grant");
                return;
            }

            var username = getUsernameAsync != null ? await getUsernameAsync(properties) : SignInService.UserMail;
            OnSucceeded(new Account(username, properties));
        }

        static Dictionary<string, string> ParseQuery(string query)
        {
            var values = new Dictionary<string, string>();
            foreach (var part in query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var pair = part.Split(new[] { '=' }, 2);
                values[Uri.UnescapeDataString(pair[0])] = pair.Length > 1 ? Uri.UnescapeDataString(pair[1]) : "";
            }
            return values;
        }
    }
}
