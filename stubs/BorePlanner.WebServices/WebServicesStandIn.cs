// Stand-in for the account-creation and licence-agreement web services the app posts to. It
// listens on a loopback port and keeps the accounts and acceptances it is sent in memory while it
// runs:
//   GET  /account?email=E  -> 200 {"email":E,"associated":bool}; 400 without an e-mail
//   POST /account {"firstName","lastName","email"} -> 201 {"success":true,...}, a known e-mail
//        409 {"success":false,"duplicateEmail":true,...}, a missing field 400
//   POST /eula (header X-App-Key: the app key) {"email","eulaVersion",...} -> 200 {"accepted":true},
//        without the right key 401, with a body that is not an object with eulaVersion 400
// On a device with no network (Xamarin.Essentials' Connectivity) it can't be reached: each connection
// is dropped before its answer is complete, so the caller's request fails.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;

namespace BorePlanner.WebServices
{
    public class WebServicesStandIn
    {
        public const string KeyHeader = "X-App-Key";

        readonly HttpListener _listener = new HttpListener();
        readonly string _appKey;
        readonly List<StandInAccount> _accounts = new List<StandInAccount>();
        readonly List<EulaAcceptance> _acceptances = new List<EulaAcceptance>();
        Task _loop;

        public WebServicesStandIn(int port, string appKey)
        {
            Prefix = "http://127.0.0.1:" + port + "/";
            _appKey = appKey;
            _listener.Prefixes.Add(Prefix);
        }

        public string Prefix { get; }

        public IReadOnlyList<StandInAccount> Accounts { get { lock (_accounts) return _accounts.ToList(); } }

        public IReadOnlyList<EulaAcceptance> Acceptances { get { lock (_acceptances) return _acceptances.ToList(); } }

        public void Start()
        {
            _listener.Start();
            _loop = Task.Run(Listen);
        }

        public void Stop()
        {
            _listener.Close();
            _loop?.Wait(TimeSpan.FromSeconds(5));
        }

        async Task Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return; // closed by Stop
                }
                try
                {
                    Answer(context);
                }
                catch (Exception e) when (e is HttpListenerException || e is IOException || e is ObjectDisposedException)
                {
                    // the caller went away before the answer was written
                }
            }
        }

        void Answer(HttpListenerContext context)
        {
            if (Connectivity.NetworkAccess == NetworkAccess.None)
            {
                context.Response.ContentLength64 = 1;
                context.Response.Abort();
                return;
            }
            var request = context.Request;
            string path = request.Url.AbsolutePath.TrimEnd('/');
            string body = null;
            if (request.HasEntityBody)
                using (var reader = new StreamReader(request.InputStream, request.ContentEncoding ?? Encoding.UTF8))
                    body = reader.ReadToEnd();

            int status;
            object answer;
            if (path == "/account" && request.HttpMethod == "GET")
                status = IsAssociated(request.QueryString["email"], out answer);
            else if (path == "/account" && request.HttpMethod == "POST")
                status = CreateAccount(ReadObject(body), out answer);
            else if (path == "/eula" && request.HttpMethod == "POST")
                status = AcceptEula(request.Headers[KeyHeader], ReadObject(body), out answer);
            else
            {
                status = path == "/account" || path == "/eula" ? 405 : 404;
                answer = new { message = "No such service" };
            }

            byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        int IsAssociated(string email, out object answer)
        {
            if (string.IsNullOrWhiteSpace(email))
            {
                answer = new { message = "An e-mail is required" };
                return 400;
            }
            answer = new { email, associated = FindAccount(email) != null };
            return 200;
        }

        int CreateAccount(JObject form, out object answer)
        {
            string first = Field(form, "firstName"), last = Field(form, "lastName"), email = Field(form, "email");
            if (string.IsNullOrWhiteSpace(first) || string.IsNullOrWhiteSpace(last) || string.IsNullOrWhiteSpace(email))
            {
                answer = new { success = false, duplicateEmail = false, message = "First name, last name and e-mail are required" };
                return 400;
            }
            lock (_accounts)
            {
                if (FindAccount(email) != null)
                {
                    answer = new { success = false, duplicateEmail = true, message = "An account already exists for this e-mail" };
                    return 409;
                }
                _accounts.Add(new StandInAccount(first.Trim(), email.Trim()));
            }
            answer = new { success = true, duplicateEmail = false, message = "Account created" };
            return 201;
        }

        int AcceptEula(string key, JObject acceptance, out object answer)
        {
            if (string.IsNullOrEmpty(key) || key != _appKey)
            {
                answer = new { accepted = false, message = "Missing or unknown app key" };
                return 401;
            }
            string version = Field(acceptance, "eulaVersion");
            if (string.IsNullOrWhiteSpace(version))
            {
                answer = new { accepted = false, message = "The body must be a JSON object with eulaVersion" };
                return 400;
            }
            lock (_acceptances)
                _acceptances.Add(new EulaAcceptance(Field(acceptance, "email"), version));
            answer = new { accepted = true };
            return 200;
        }

        StandInAccount FindAccount(string email)
        {
            lock (_accounts)
                return _accounts.FirstOrDefault(a => string.Equals(a.Email, email.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        static JObject ReadObject(string body)
        {
            try
            {
                return string.IsNullOrWhiteSpace(body) ? null : JToken.Parse(body) as JObject;
            }
            catch (JsonReaderException)
            {
                return null;
            }
        }

        static string Field(JObject form, string name)
        {
            var token = form?.GetValue(name, StringComparison.OrdinalIgnoreCase);
            return token != null && token.Type == JTokenType.String ? (string)token : null;
        }
    }

    public class StandInAccount
    {
        public StandInAccount(string firstName, string email)
        {
            FirstName = firstName;
            Email = email;
        }

        public string FirstName { get; }
        public string Email { get; }
    }

    public class EulaAcceptance
    {
        public EulaAcceptance(string email, string eulaVersion)
        {
            Email = email;
            EulaVersion = eulaVersion;
        }

        public string Email { get; }
        public string EulaVersion { get; }
    }
}
