/*
 * Wraps the two account-service calls so that network failures, timeouts and unreadable JSON come
 * back as result objects instead of exceptions. RequestCreateAccount posts the name and e-mail as
 * JSON and combines the service's own answer with the HTTP status. IsEmailAlreadyAssociated
 * queries by e-mail and reports Failed whenever no usable answer arrives. Both read the endpoint
 * from configuration on every call.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using BorePlannerLite.Models;
using Newtonsoft.Json;

namespace BorePlannerLite.Services
{
    /// <summary>
    /// Asks the account web service at OAUTH_CREATE_ACCOUNT whether an e-mail is taken (GET with an
    /// email parameter) and to create an account (POST of the name and e-mail).
    /// </summary>
    public class CreateAccountService : ICreateAccountService
    {
        private readonly IClient client;
        private readonly IConfiguration configuration;

        public CreateAccountService(IClient client, IConfiguration configuration)
        {
            this.client = client;
            this.configuration = configuration;
        }

        public async Task<CreateAccountWebServiceResponse> RequestCreateAccount(string firstName, string lastName, string email)
        {
            // The anonymous object serialises with the property names firstName, lastName and
            // email exactly as written.
            var json = JsonConvert.SerializeObject(new { firstName, lastName, email });
            try
            {
                var response = await client.PostAsync(new Uri(configuration.OAUTH_CREATE_ACCOUNT), json);
                var body = await response.Content.ReadAsStringAsync();
                // An empty or "null" body deserialises to null; the fallback then carries the HTTP
                // reason phrase as its message, and its Success stays false.
                var result = JsonConvert.DeserializeObject<CreateAccountWebServiceResponse>(body)
                    ?? new CreateAccountWebServiceResponse { Message = response.ReasonPhrase };
                // Success holds only when the body says so and the status is 2xx: a body with
                // Success true under status 500 gives false.
                result.Success &= response.IsSuccessStatusCode;
                return result;
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is JsonException)
            {
                return new CreateAccountWebServiceResponse { Success = false, Message = e.Message };
            }
        }

        public async Task<EmailAccountAssociatedWebServiceResult> IsEmailAlreadyAssociated(string email)
        {
            // The value is escaped here before the URI is built, and a null e-mail is sent as an
            // empty parameter.
            var parameters = new Dictionary<string, string> { { "email", Uri.EscapeDataString(email ?? "") } };
            try
            {
                var response = await client.GetAsync(configuration.OAUTH_CREATE_ACCOUNT, parameters);
                // Any non-2xx status counts as no answer, and its body is not read.
                if (!response.IsSuccessStatusCode)
                {
                    return new EmailAccountAssociatedWebServiceResult { Failed = true };
                }
                var result = JsonConvert.DeserializeObject<EmailAccountAssociatedWebServiceResult>(await response.Content.ReadAsStringAsync());
                // An empty body deserialises to null, which is reported as Failed.
                return result ?? new EmailAccountAssociatedWebServiceResult { Failed = true };
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is JsonException)
            {
                return new EmailAccountAssociatedWebServiceResult { Failed = true };
            }
        }
    }
}
