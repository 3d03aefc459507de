// Stand-in for the Xamarin.Auth package: Account, a signed-in user's name and the token
// properties (access_token, token_type, expires_in, scope) the sign-in returned.
using System.Collections.Generic;

namespace Xamarin.Auth
{
    public class Account
    {
        public Account()
        {
        }

        public Account(string username, IDictionary<string, string> properties)
        {
            Username = username;
            if (properties != null)
            {
                foreach (var pair in properties)
                    Properties[pair.Key] = pair.Value;
            }
        }

        public string Username { get; set; }

        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();
    }
}
