using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using BorePlannerLite.Models;
using BorePlannerLite.Services;
using Galrinor.BoreAssist.Enums;
using Galrinor.BoreAssist.Models;
using Galrinor.BoreAssist.Services;
using Xamarin.Auth;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BorePlannerLite
{
	/// <summary>
	/// Store user authentication status, data, and whether the current token is valid.
	/// </summary>
	public class AuthenticationState
	{
		public static OAuth2Authenticator Authenticator;

		/// <summary>
		/// Data of the logged-in user.
		/// </summary>
		public static UserInformation UserInformation = new UserInformation(UserTier.Base, "", "", "", "");

		/// <summary>
		/// Fetch the user information with the account held in the token store.
		/// Returns null if no account is stored or the request does not succeed.
		/// </summary>
		internal static async Task<Response> GetOAuthResponse()
		{
			// Retrieve the stored information and get the account
			var accounts = await SecureStorageAccountStore.FindAccountsForServiceAsync("boreplan");
			if (!accounts.Any())
			{
				return null;
			}

			// When several accounts are stored for the service, only the first is used.
			var account = accounts.First();
			var configuration = DependencyService.Resolve<IConfiguration>();
			var request = new OAuthRequester("GET", new Uri(configuration.OAUTH_USERINFO_URI), null, account);
			try
			{
				var response = await request.GetResponseAsync();
				var user = await GetUserAccount(response);

				if (user is null)
				{
					return null;
				}

				var tier = DecodeUserTier(user);
				// Only the tier is persisted here, as its integer value; the user information
				// itself is set later by Validate.
				await SecureStorage.SetAsync("LastKnownTier", ((int)tier).ToString());

				return response;
			}
			catch (TaskCanceledException)
			{
				// Operation cancelled error, thrown if the network fetching request times out
				return null;
			}
			catch (HttpRequestException)
			{
				// Indicates a problem sending the request.
				return null;
			}
		}

		public static async Task<bool> Validate(Response response)
		{
			if (response is null)
			{
				return false;
			}

			// The response body is read and deserialized a second time here, apart from the read
			// done in GetOAuthResponse.
			var user = await GetUserAccount(response);
			if (user is null)
			{
				return false;
			}

			SetUserInfo(user);
			return true;
		}

		private static async Task<UserAccount> GetUserAccount(Response response)
		{
			if (response != null)
			{
				// Any status other than 200 yields null, which callers treat as not signed in.
				if (response.StatusCode.Equals(HttpStatusCode.OK))
				{
					var responseText = await response.GetResponseTextAsync();
					return UserAccountDeserializer.Deserialize(responseText);
				}
			}
			return null;
		}

		private static void SetUserInfo(UserAccount user)
		{
			var tier = DecodeUserTier(user);
			UserInformation = new UserInformation(
				tier,
				user.given_name,
				user.family_name,
				user.mail,
				"0000000000"
			);

			// Runs after UserInformation is replaced, so features are set up for the newly decoded
			// tier.
			FeatureFlagService.Setup(UserInformation);
		}

		private static UserTier DecodeUserTier(UserAccount user)
		{
			// Users with none of the listed roles stay on Base.
			var tier = UserTier.Base;

			// Silver is checked first, so a user holding both the silver and gold roles is decoded
			// as Silver.
			if (user.Roles.Contains("cn=boreplan-silver,ou=groups,o=data"))
			{
				tier = UserTier.Silver;
			}
			else if (user.Roles.Contains("cn=boreplan-gold,ou=groups,o=data"))
			{
				tier = UserTier.Gold;
			}

			return tier;
		}
	}
}
