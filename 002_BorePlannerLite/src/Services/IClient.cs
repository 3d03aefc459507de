/*
 * Wraps the app's HTTP calls: two POST overloads send a JSON string to a URI, one also taking a
 * key id, and GET builds a request from a path and parameters.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace BorePlannerLite.Services
{
    public interface IClient
    {
        Task<HttpResponseMessage> PostAsync(Uri uri, string json, string keyId);
        Task<HttpResponseMessage> PostAsync(Uri uri, string json );
        Task<HttpResponseMessage> GetAsync(string path, Dictionary<string, string> requestParameters);
    }
}
