// Stand-in for the Xamarin.Auth package: Request, OAuth2Request and Response. There is no network
// call: every request goes to the sign-in service stand-in (SignInService), which answers a GET
// carrying a valid access token with the signed-in user's information, and refuses the rest.
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace Xamarin.Auth
{
    public class Request
    {
        public Request(string method, Uri url, IDictionary<string, string> parameters = null, Account account = null)
        {
            Method = method;
            Url = url;
            Parameters = parameters ?? new Dictionary<string, string>();
            Account = account;
        }

        public string Method { get; }
        public Uri Url { get; }
        public IDictionary<string, string> Parameters { get; }
        public Account Account { get; set; }

        /// <summary>The token this kind of request authorizes itself with; a plain request has none.</summary>
        internal virtual string AccessToken => null;

        public virtual Task<Response> GetResponseAsync() =>
            Task.FromResult(SignInService.Answer(Method, AccessToken));
    }

    public class OAuth2Request : Request
    {
        public OAuth2Request(string method, Uri url, IDictionary<string, string> parameters, Account account)
            : base(method, url, parameters, account)
        {
        }

        internal override string AccessToken =>
            Account != null && Account.Properties.TryGetValue("access_token", out var token) ? token : null;
    }

    public class Response
    {
        readonly string text;

        public Response(HttpStatusCode statusCode, string text)
        {
            StatusCode = statusCode;
            this.text = text;
        }

        public HttpStatusCode StatusCode { get; }

        /// <summary>The body; it can be read any number of times.</summary>
        public Task<string> GetResponseTextAsync() => Task.FromResult(text);
    }
}
