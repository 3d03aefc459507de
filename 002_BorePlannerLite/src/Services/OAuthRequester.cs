using System;
using System.Collections.Generic;
using Xamarin.Auth;

namespace BorePlannerLite.Services
{
    /// <summary>
    /// A request to the sign-in service authorised by the access token of a stored account, e.g.
    /// the user-info request made at start and after sign-in.
    /// </summary>
    public class OAuthRequester : OAuth2Request
    {
        public OAuthRequester(string method, Uri url, IDictionary<string, string> parameters, Account account)
            : base(method, url, parameters, account)
        {
        }
    }
}
