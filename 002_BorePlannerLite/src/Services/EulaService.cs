/*
 * Sends the accepted-agreement record as camel-cased JSON with the app key header. The outcome is
 * reduced to true for a 2xx status and false otherwise, including on network failure or timeout.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using BorePlannerLite.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace BorePlannerLite.Services
{
    /// <summary>
    /// Posts the user's acceptance of the licence agreement to EULA_URL with the app key.
    /// </summary>
    public class EulaService : IEulaService
    {
        /// <summary>
        /// Shared settings that send property names camel-cased, so PrivacyPolicyAccepted goes out
        /// as privacyPolicyAccepted.
        /// </summary>
        private static readonly JsonSerializerSettings camelCase = new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() };
        private readonly IClient client;
        private readonly IConfiguration configuration;

        public EulaService(IClient client, IConfiguration configuration)
        {
            this.client = client;
            this.configuration = configuration;
        }

        public async Task<bool> AcceptEula(EulaInformation userInformation)
        {
            try
            {
                var json = JsonConvert.SerializeObject(userInformation, camelCase);
                var response = await client.PostAsync(new Uri(configuration.EULA_URL), json, configuration.APP_KEY);
                // The response body is not read; only the status decides the result.
                return response.IsSuccessStatusCode;
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                return false;
            }
        }
    }
}
