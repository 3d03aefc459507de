/*
 * Builds and sends the app's POST and GET requests through a single static HttpClient that every
 * Client instance shares. The two-argument PostAsync sends no key header, and GetAsync builds its
 * URI from a path and query parameters.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace BorePlannerLite.Services
{
    /// <summary>
    /// Sends the app's web-service requests over one shared HttpClient; a keyId goes in the
    /// X-App-Key header.
    /// </summary>
    public class Client : IClient
    {
        public const string KeyHeader = "X-App-Key";

        /// <summary>
        /// A request that runs past the 30-second timeout ends in a TaskCanceledException, which
        /// the services shown catch.
        /// </summary>
        private static readonly HttpClient httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public Task<HttpResponseMessage> PostAsync(Uri uri, string json, string keyId)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, uri)
            {
                Content = new StringContent(json, Encoding.UTF8, "application/json")
            };
            // A null key means the header is left off entirely, not sent empty.
            if (keyId != null)
            {
                request.Headers.Add(KeyHeader, keyId);
            }
            return httpClient.SendAsync(request);
        }

        public Task<HttpResponseMessage> PostAsync(Uri uri, string json)
        {
            return PostAsync(uri, json, null);
        }

        public Task<HttpResponseMessage> GetAsync(string path, Dictionary<string, string> requestParameters)
        {
            return httpClient.GetAsync(BorePlannerLite.UriBuilder.BuildUri(path, requestParameters));
        }
    }
}
