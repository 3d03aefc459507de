using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Auth;
using Xamarin.Essentials;

namespace BorePlannerLite.Services
{
    /// <summary>
    /// Keeps the signed-in accounts of a service as a JSON list in secure storage under the
    /// service id, so removing that key signs everyone out.
    /// </summary>
    public static class SecureStorageAccountStore
    {
        /// <summary>
        /// Stores the account first in the list, replacing an earlier one of the same user, so
        /// the latest sign-in is the one that is used.
        /// </summary>
        public static async Task SaveAsync(Account account, string serviceId)
        {
            var accounts = await FindAccountsForServiceAsync(serviceId);
            accounts.RemoveAll(a => a.Username == account.Username);
            accounts.Insert(0, account);
            await SecureStorage.SetAsync(serviceId, JsonConvert.SerializeObject(accounts));
        }

        /// <summary>
        /// The stored accounts of the service; an empty list when none are stored.
        /// </summary>
        public static async Task<List<Account>> FindAccountsForServiceAsync(string serviceId)
        {
            var json = await SecureStorage.GetAsync(serviceId);
            if (string.IsNullOrEmpty(json))
            {
                return new List<Account>();
            }
            return JsonConvert.DeserializeObject<List<Account>>(json) ?? new List<Account>();
        }
    }
}
