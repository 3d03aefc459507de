// Stand-in for the sign-in service behind Xamarin.Auth (authorization, token and user-info
// endpoints), kept in this process. It has one user, on the free tier: the user's roles hold no
// paid (silver or gold) role. Authorization codes live while the process runs and are used once;
// an access token carries its own expiry, so a token saved by an earlier run stays good until then.
using System;
using System.Collections.Generic;
using System.Net;

namespace Xamarin.Auth
{
    static class SignInService
    {
        public const string UserMail = "free.user@example.com";
        const string UserInfo =
            "{\"sub\":\"free-user\",\"given_name\":\"Free\",\"family_name\":\"User\",\"mail\":\"" + UserMail
            + "\",\"Roles\":[\"cn=boreplan-users,ou=groups,o=data\"]}";
        const int TokenLifetimeSeconds = 3600;

        static readonly Dictionary<string, string> pendingCodes = new Dictionary<string, string>();

        /// <summary>The user has signed in: an authorization code for this client and redirect address.</summary>
        public static string Authorize(string clientId, Uri redirectUrl)
        {
            var code = Guid.NewGuid().ToString("N");
            lock (pendingCodes)
                pendingCodes[code] = clientId + " " + redirectUrl;
            return code;
        }

        /// <summary>The token endpoint: the token properties for a code issued to this client, else null.</summary>
        public static Dictionary<string, string> ExchangeCode(string code, string clientId, Uri redirectUrl)
        {
            lock (pendingCodes)
            {
                if (!pendingCodes.TryGetValue(code, out var issuedTo) || issuedTo != clientId + " " + redirectUrl)
                    return null;
                pendingCodes.Remove(code);
            }

            var expiry = DateTimeOffset.UtcNow.AddSeconds(TokenLifetimeSeconds).ToUnixTimeSeconds();
            return new Dictionary<string, string>
            {
                ["access_token"] = Guid.NewGuid().ToString("N") + "." + expiry,
                ["token_type"] = "Bearer",
                ["expires_in"] = TokenLifetimeSeconds.ToString(),
                ["scope"] = "openid roles profile"
            };
        }

        /// <summary>The user-info endpoint.</summary>
        public static Response Answer(string method, string accessToken)
        {
            if (!IsValid(accessToken))
                return new Response(HttpStatusCode.Unauthorized, "{\"error\":\"invalid_token\"}");
            if (!string.Equals(method, "GET", StringComparison.OrdinalIgnoreCase))
                return new Response(HttpStatusCode.MethodNotAllowed, "");
            return new Response(HttpStatusCode.OK, UserInfo);
        }

        static bool IsValid(string accessToken)
        {
            var dot = accessToken?.LastIndexOf('.') ?? -1;
            return dot > 0
                && long.TryParse(accessToken.Substring(dot + 1), out var expiry)
                && DateTimeOffset.UtcNow.ToUnixTimeSeconds() < expiry;
        }
    }
}
