/*
 * Wraps a RestSharp client bound to one base URL and offers typed and untyped GET, PUT, POST and
 * DELETE helpers. Each helper builds its request through CreateRequest and adds a JSON body when
 * given data. It then executes the request and passes the response through HandleReponse before
 * returning it. Authentication comes from whatever authenticator is attached through the
 * Authenticator property, such as an ASPNETSessionAuthenticator.
 */
using System;
using System.Runtime.CompilerServices;
using RestSharp;
using RestSharp.Authenticators;

namespace Toolkit.Web
{
    public class RestClientProxy
    {
        private readonly RestClient _client;

        /// <summary>
        /// Forwards to the wrapped client, so an authenticator set here runs on every request this
        /// proxy sends.
        /// </summary>
        public IAuthenticator Authenticator
        {
            get => _client.Authenticator;
            set => _client.Authenticator = value;
        }

        public RestDataFormat DefaultFormat { get; set; } = RestDataFormat.Json;

        public RestClientProxy(string baseUrl)
        {
            _client = new RestClient(baseUrl);
        }

        public RestRequest CreateRequest(string url, Action<IRestRequest> prepareRequest = null)
        {
            var request = new RestRequest(url);
            // Only Json switches the request format; any other value leaves RestSharp's default
            // format on the request.
            if (DefaultFormat == RestDataFormat.Json)
            {
                request.RequestFormat = DataFormat.Json;
            }
            // The callback runs last, so it can override the format or add headers and parameters.
            prepareRequest?.Invoke(request);
            return request;
        }

        public IRestResponse Execute(IRestRequest request)
        {
            return HandleReponse(_client.Execute(request));
        }

        /// <summary>
        /// T needs a parameterless constructor because RestSharp creates it when deserialising the
        /// response body.
        /// </summary>
        public IRestResponse<T> Get<T>(string url) where T : new()
        {
            var request = CreateRequest(url);
            return HandleReponse(_client.Get<T>(request));
        }

        public IRestResponse Get(string url)
        {
            var request = CreateRequest(url);
            return HandleReponse(_client.Get(request));
        }

        /// <summary>
        /// Returns the raw body text of the response without deserialising it.
        /// </summary>
        public string GetString(string url)
        {
            var request = CreateRequest(url);
            return HandleReponse(_client.Get(request)).Content;
        }

        public IRestResponse<T> Put<T>(string url, object data) where T : new()
        {
            var request = CreateRequest(url);
            // A null data argument sends the request with no body at all rather than a JSON
            // "null".
            if (data != null)
            {
                request.AddJsonBody(data);
            }
            return HandleReponse(_client.Put<T>(request));
        }

        public IRestResponse Put(string url, object data)
        {
            var request = CreateRequest(url);
            if (data != null)
            {
                request.AddJsonBody(data);
            }
            return HandleReponse(_client.Put(request));
        }

        public IRestResponse<T> Post<T>(string url, object data) where T : new()
        {
            var request = CreateRequest(url);
            if (data != null)
            {
                request.AddJsonBody(data);
            }
            return HandleReponse(_client.Post<T>(request));
        }

        public IRestResponse Post(string url, object data)
        {
            var request = CreateRequest(url);
            if (data != null)
            {
                request.AddJsonBody(data);
            }
            return HandleReponse(_client.Post(request));
        }

        /// <summary>
        /// DELETE also carries a JSON body when data is given, the same as PUT and POST.
        /// </summary>
        public IRestResponse<T> Delete<T>(string url, object data) where T : new()
        {
            var request = CreateRequest(url);
            if (data != null)
            {
                request.AddJsonBody(data);
            }
            return HandleReponse(_client.Delete<T>(request));
        }

        public IRestResponse Delete(string url, object data)
        {
            var request = CreateRequest(url);
            if (data != null)
            {
                request.AddJsonBody(data);
            }
            return HandleReponse(_client.Delete(request));
        }

        /// <summary>
        /// Typed and untyped overloads both go through ValidateResponse and return the same
        /// response object they received.
        /// </summary>
        protected IRestResponse<T> HandleReponse<T>(IRestResponse<T> response)
        {
            ValidateResponse(response);
            return response;
        }

        protected IRestResponse HandleReponse(IRestResponse response)
        {
            ValidateResponse(response);
            return response;
        }

        private static void ValidateResponse(IRestResponse response, bool contentExpected = true)
        {
        }
    }
}
