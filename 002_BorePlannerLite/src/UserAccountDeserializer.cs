/*
 * Turns JSON into a UserAccount; when standard deserialization throws, it reads the fields by hand
 * and wraps one Roles value in an array.
 */
using BorePlannerLite.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BorePlannerLite
{
	public class UserAccountDeserializer
	{
		public static UserAccount Deserialize(string json)
		{
			try
			{
				return JsonConvert.DeserializeObject<UserAccount>(json);
			}
			catch (JsonSerializationException)
			{
				// Probably a single role
				return DeserializeSingleRole(json);
			}
		}

		private static UserAccount DeserializeSingleRole(string json)
		{
			var jObject = (JObject)JsonConvert.DeserializeObject(json);
			var account = new UserAccount();

			account.given_name = jObject["given_name"].ToString();
			account.family_name = jObject["family_name"].ToString();
			account.mail = jObject["mail"].ToString();
			// The lone role becomes a one-element array, so Roles stays an array for callers that
			// search it.
			account.Roles = new string[] { jObject["Roles"].ToString() };

			return account;
		}
	}
}
