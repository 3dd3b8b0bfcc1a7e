/*
 * Sends each API call as a form-encoded POST to a handler path built from the API name and returns
 * the raw body as a string; the generic overloads wrap the string ones and parse the body into a
 * Response subtype. Configuration is static and shared by every instance: Initialize supplies a
 * user agent provider and Setup a user token, and both are read when each request is sent.
 * Completed and failed requests both raise the static RequestCompleted event. A parsed reply whose
 * error is noAuth raises it a second time, with ForceLogout set.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gardaria.Connect.Responses;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Gardaria.Connect
{
    public abstract class BaseConnect
    {
        /// <summary>
        /// Prefix of every request address unless GARDARIA_API_URL is set; it must end with a slash
        /// because the handler path is appended to it directly.
        /// </summary>
        public const string BASE_API_URL = "https://secure.wordservice.example/";

        /// <summary>
        /// Called on every read of UserAgent, so the header can change between requests; UserAgent
        /// is null until Initialize runs.
        /// </summary>
        private static Func<string> _userAgentFunc;

        public static string UserAgent { get { return _userAgentFunc == null ? null : _userAgentFunc(); }}

        /// <summary>
        /// Sent as the UToken form field on requests that do not already carry one; an empty value
        /// means no token is sent.
        /// </summary>
        public static string UserToken { get; private set; }

        public static void Initialize(Func<string> userAgent)
        {
            _userAgentFunc = userAgent;
        }

        public static void Setup(string userToken)
        {
            // Null is stored as an empty string, which Request treats the same as no token.
            UserToken = userToken != null ? userToken : "";
        }

        protected BaseConnect()
        {
        }

        /// <summary>
        /// Returns the response body, or null when any step throws, such as a network failure. An
        /// HTTP error status does not throw here, so its body is returned like a success. The
        /// caller's dictionary may gain a UToken entry.
        /// </summary>
        protected async Task<string> Request(string apiName, IDictionary<string, string> parametersCollection = null)
        {
            try
            {
                if (parametersCollection == null)
                {
                    // A dictionary is still needed when none is passed, so that the token can be
                    // added to it.
                    parametersCollection = new Dictionary<string, string>();
                }
                // A caller-supplied UToken takes precedence; the stored token is added only when
                // none is given and the stored one is non-empty.
                if (!parametersCollection.ContainsKey("UToken") && !string.IsNullOrEmpty(UserToken))
                {
                    parametersCollection.Add("UToken", UserToken);
                }
                using (var parameters = new FormUrlEncodedContent(parametersCollection))
                using (var httpClient = new HttpClient(new HttpClientHandler()))
                {
                    // GARDARIA_API_URL, when set, points the client at another server.
                    string requestUri = (System.Environment.GetEnvironmentVariable("GARDARIA_API_URL") ?? BASE_API_URL) + string.Format("api/{0}.ashx", apiName);
                    // The default User-Agent is cleared, and the configured agent string travels
                    // in the Gardaria-UA header instead.
                    httpClient.DefaultRequestHeaders.UserAgent.Clear();
                    httpClient.DefaultRequestHeaders.TryAddWithoutValidation("Gardaria-UA", UserAgent);
                    // With apiName player/get, the form is posted to the base address plus
                    // api/player/get.ashx.
                    using (var response = await httpClient.PostAsync(requestUri, parameters))
                    {
                        // A null body becomes an empty string, so null stays reserved for
                        // failures.
                        var responseStr = await response.Content.ReadAsStringAsync() ?? "";
                        OnRequestCompleted(apiName, responseStr);
                        return responseStr;
                    }
                }
            }
            catch (Exception)
            {
                // Failures reach listeners with HasResponse false before null is returned.
                OnRequestCompleted(apiName, null);
                return null;
            }
        }

        /// <summary>
        /// Single-field convenience overloads; the int version sends the number as its decimal
        /// text.
        /// </summary>
        protected async Task<string> Request(string apiName, string paramName, string paramValue)
        {
            return await Request(apiName, new Dictionary<string, string> { { paramName, paramValue } });
        }

        protected async Task<string> Request(string apiName, string paramName, int paramValue)
        {
            return await Request(apiName, new Dictionary<string, string> { { paramName, paramValue.ToString() } });
        }

        private void OnError(Task task)
        {

        }

        /// <summary>
        /// The event is static but is raised with this instance as sender; HasResponse is true
        /// whenever the body is not null.
        /// </summary>
        private void OnRequestCompleted(string apiName, string response, bool forceLogout = false)
        {
            if (RequestCompleted != null)
            {
                RequestCompleted(this, new Connect.RequestCompletedEventArgs(){ ApiName = apiName, HasResponse = response != null, Response = response, ForceLogout = forceLogout});
            }
        }

        /// <summary>
        /// Static, so one subscription sees completions from every instance of every subclass.
        /// </summary>
        public static event EventHandler<Connect.RequestCompletedEventArgs> RequestCompleted;

        /// <summary>
        /// Returns null for a failed request, a literal null body or any exception while parsing;
        /// otherwise it returns the parsed object, which may still carry an error code. Null JSON
        /// values are skipped, so properties keep their defaults.
        /// </summary>
        protected async Task<T> Request<T>(string apiName, IDictionary<string, string> parametersCollection = null) where T : Response
        {
            var responseStr = await Request(apiName, parametersCollection);

            try
            {
                if (responseStr == null || responseStr == "null")
                {
                    return null;
                }
                var response = JsonConvert.DeserializeObject<T>(responseStr, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                // For a noAuth error the event fires again, with ForceLogout true and no response,
                // after the string Request has already reported the body.
                if (response.IsForceLogout)
                {
                    OnRequestCompleted(apiName, null, true);
                }
                return response;
            }
            catch
            {
                return null;
            }
        }

        protected async Task<T> Request<T>(string apiName, string param, string paramValue) where T : Response
        {
            return await Request<T>(apiName, new Dictionary<string, string> { { param, paramValue } });
        }

        protected async Task<T> Request<T>(string apiName, string param, int paramValue) where T : Response
        {
            return await Request<T>(apiName, new Dictionary<string, string> { { param, paramValue.ToString() } });
        }
 
    }
}
