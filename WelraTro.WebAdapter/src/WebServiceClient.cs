using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Text;
using WelraTro.ReportDesigner.Shared.Services;
using WelraTro.WebAdapter.Error;
using RestSharp;
using RestSharp.Deserializers;
using RestSharp.Serialization.Json;
using RestSharp.Serializers;
using JsonSerializer=RestSharp.Serialization.Json.JsonSerializer;

namespace WelraTro.WebAdapter
{
    /// <summary>
    /// Handles the HTTP communication with the defined Web Service.
    /// </summary>
	internal class WebServiceClient
	{
		private readonly string _excelVersion;
		private readonly string _clientVersion;
		/// <summary>
		/// Holds only the authentication cookie; null means the next request is sent without it.
		/// </summary>
		internal CookieContainer _cookieContainer = null;

		/// <summary>
		/// URL. Must end by a "/" .
		/// </summary>
		public string Url { get; set; }
		/// <summary>
		/// Prefixed to every resource path that does not start with "/".
		/// </summary>
		public string BaseRoute { get; set; }

	    /// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="url">
		/// Client URL. Must end with a "/" .
		/// </param>
		public WebServiceClient(string url, string baseRoute, string excelVersion, string clientVersion)
		{
			Url = url;
			BaseRoute = baseRoute;
			_excelVersion = excelVersion;
			_clientVersion = clientVersion;
		}

		public void ResetAuthenticationCookie()
		{
			// The next request goes out unauthenticated until a reply sets the cookie again.
			_cookieContainer = null;
		}

		# region Derived methods for making requests

		/// <summary>
		/// Makes GET request (synchronous).
		/// Queries the Web Service (with <paramref name="resourcePath" />) and returns single response.
		/// </summary>
		/// <typeparam name="TResult">Responses' type.</typeparam>
		/// <param name="resourcePath">Web Service resource path used for accessing responses.</param>
		/// <returns>Valid response, if any; default(<typeparamref name="TResult" />) otherwise.</returns>
		public TResult ExecuteGet<TResult>(string resourcePath)
			where TResult : new()
		{
			return ExecuteGet<TResult>(resourcePath, new KeyValuePair<string, string>[] { });
		}

		/// <summary>
		/// Makes GET request (synchronous).
		/// Queries the Web Service (with <paramref name="resourcePath" />) and returns single response.
		/// </summary>
		/// <typeparam name="TArgs">Requests' type.</typeparam>
		/// <typeparam name="TResult">Responses' type.</typeparam>
		/// <param name="resourcePath">Web Service resource path used for accessing responses.</param>
		/// <param name="args"><see cref="IEnumerable"/>Requests' arguments.</param>
		/// <returns>Valid response, if any; default(<typeparamref name="TResult" />) otherwise.</returns>
		public TResult ExecuteGet<TArgs, TResult>(string resourcePath, TArgs args)
			where TResult : new()
		{
			IRestRequest request = CreateRequest(resourcePath, new[] { args });
			return ExecuteGetRequest<TResult>(request);
		}

		/// <summary>
		/// Makes GET request (synchronous). Must be of format: {0,{key:value},{key:value},.., {key:value}}
		/// Queries the Web Service (with <paramref name="resourcePath" />) and returns single response.
		/// </summary>
		/// <typeparam name="TResult">Responses' type.</typeparam>
		/// <param name="resourcePath">Web Service resource path used for accessing responses.</param>
		/// <param name="wantXmlResponse"></param>
		/// <param name="arguments">Requests' arguments.</param>
		/// <returns>Valid response, if any; default(<typeparamref name="TResult" />) otherwise.</returns>
		public TResult ExecuteGet<TResult>(
			string resourcePath, IEnumerable<KeyValuePair<string, string>> arguments, bool wantXmlResponse = false, bool skipLogin = false)
			where TResult : new()
		{
			IRestRequest request = CreateRequest(resourcePath, arguments);
			return ExecuteGetRequest<TResult>(request, wantXmlResponse, skipLogin);
		}

		/// <summary>
		/// Makes async GET request.
		/// Queries the Web Service (with <paramref name="resourcePath" />) and returns single response.
		/// </summary>
		/// <typeparam name="TResult">Responses' type.</typeparam>
		/// <param name="resourcePath">Web Service resource path used for accessing responses.</param>
		/// <param name="cancelToken">Cancellation token</param>
		/// <returns>Valid response, if any; default(<typeparamref name="TResult" />) otherwise.</returns>
		public Task<TResult>
			ExecuteGetAsync<TResult>(string resourcePath, CancellationToken cancelToken = new CancellationToken())
		{
			// An empty argument list gives a request with no query string.
			return ExecuteGetAsync<TResult>(resourcePath, new KeyValuePair<string, string>[] { }, cancelToken);
		}

		/// <summary>
		/// Makes async GET request.
		/// Queries the Web Service (with <paramref name="resourcePath" />) and enumerates responses one by one.
		/// </summary>
		/// <typeparam name="TArgs">Requests' type.</typeparam>
		/// <typeparam name="TResult">Responses' type.</typeparam>
		/// <param name="resourcePath">Web Service resource path used for accessing responses.</param>
		/// <param name="arguments">Requests' arguments.</param>
		/// <param name="cancelToken">Cancellation token</param>
		/// <returns>Valid response, if any; default(<typeparamref name="TResult" />) otherwise.</returns>
		public Task<TResult> ExecuteGetAsync<TArgs, TResult>(
			string resourcePath, IEnumerable<TArgs> arguments, CancellationToken cancelToken = new CancellationToken())
		{
			IRestRequest request = CreateRequest(resourcePath, arguments);
			return ExecuteGetAsync<TResult>(request, cancelToken: cancelToken);
		}

		/// <summary>
		/// Makes async GET request.
		/// Queries the Web Service (with <paramref name="resourcePath" />) and returns single response.
		/// </summary>
		/// <typeparam name="T">Responses' type.</typeparam>
		/// <param name="resourcePath">Web Service resource path used for accessing responses.</param>
		/// <param name="queryArguments">Request parameters.</param>
		/// <param name="cancelToken">Cancellation token</param>
		/// <param name="contentExptected"></param>
		/// <returns>Valid response, if any; default(<typeparamref name="T" />) otherwise.</returns>
		public Task<T> ExecuteGetAsync<T>(
			string resourcePath, IEnumerable<KeyValuePair<string, string>> queryArguments,
			CancellationToken cancelToken = new CancellationToken(), bool contentExptected = true, bool skipLogin = true)
		{
			IRestRequest request = CreateRequest(resourcePath, queryArguments);
			return ExecuteGetAsync<T>(request, cancelToken: cancelToken, contentExpected: contentExptected, skipLogin: skipLogin);
		}

		public Task<T> ExecuteGetXmlAsync<T>(string resourcePath, IEnumerable<KeyValuePair<string, string>> queryArguments,
			CancellationToken cancelToken = new CancellationToken())
		{
			IRestRequest request = CreateRequest(resourcePath, queryArguments);
			return ExecuteGetAsync<T>(request, wantXmlResult: true, cancelToken: cancelToken);
		}

		/// <summary>
		/// Makes async GET request.
		/// Queries the Web Service (with <paramref name="request" />) and returns single response.
		/// </summary>
		/// <typeparam name="T">Responses' type.</typeparam>
		/// <param name="request">The request to be executed.</param>
		/// <param name="wantXmlResponse">Whether request expects to get XML file (Default=false, meaning Json).</param>
		/// <param name="cancelToken">Cancellation token</param>
		/// <param name="contentExpected"></param>
		/// <returns>Valid response, if any; default(<typeparamref name="T" />) otherwise.</returns>
		public async Task<T> ExecuteGetAsync<T>(IRestRequest request, bool wantXmlResult = false,
			CancellationToken cancelToken = new CancellationToken(), bool contentExpected = true, bool skipLogin = true, bool skipExceptionPopup = false)
		{
			// Unless skipLogin is false this path does not call GetAuthenticationCookie, so a
			// cookie set on this reply is not kept.
			RestClient client = CreateClient(wantXmlResult);
			IRestResponse<T> response = await client.ExecuteGetAsync<T>(request, cancelToken);
			// With contentExpected false, only 204 No Content counts as success and a null Data is
			// allowed.
			ValidateResponse(response, contentExpected, !skipExceptionPopup);
			if (!skipLogin)
				GetAuthenticationCookie(response);
			return response.Data;
		}

		/// <summary>
		/// Makes synchronous POST request. The post is used just to execute a command (e.g. start a report) or query a record (without caching).
		/// Queries the Web Service (with <paramref name="resourcePath" />) and returns single response.
		/// </summary>
		/// <typeparam name="TResult">Responses' type.</typeparam>
		/// <param name="resourcePath">Web Service resource path used for accessing responses.</param>
		/// <returns>Valid response, if any; default(<typeparamref name="TResult" />) otherwise.</returns>
		public TResult ExecutePost<TResult>(string resourcePath)
			where TResult : new()
		{
			return ExecutePost<TResult>(resourcePath, new KeyValuePair<string, string>[] { });
		}

		/// <summary>
		/// <param name="resourcePath">Web Service resource path used for accessing responses.</param>
		/// <param name="argument"></param>
		/// <typeparam name="TArgs"></typeparam>
		/// </summary>
		public void ExecutePost<TArgs>(string resourcePath, TArgs argument)
		{
			// Key/value arguments become query string parameters; anything else is sent as a
			// single JSON body.
			IRestRequest request;

			if (argument is IEnumerable<KeyValuePair<string, string>>)
				request = CreateRequest(resourcePath, argument as IEnumerable<KeyValuePair<string, string>>);
			else
				request = CreateRequest(resourcePath, new[] { argument });

			// Set after creation because CreateRequest returns a request without an HTTP method.
			request.Method = Method.POST;
			ExecuteRequest(request);
		}

		public void ExecutePost(string resourcePath, IEnumerable<KeyValuePair<string, string>> arguments)
		{
			IRestRequest request = CreateRequest(resourcePath, arguments);
			// OKResult lets a body-less success pass the null-data check, since an empty object
			// deserializes to a new instance.
			ExecutePostRequest<OKResult>(request);
		}

		/// <summary>
		/// Makes synchronous POST request. The post is used just to execute a command (e.g. start a report) or query a record (without caching).
		/// Queries the Web Service (with <paramref name="resourcePath" />) and returns single response.
		/// </summary>
		/// <typeparam name="TArgs">Requests' type.</typeparam>
		/// <typeparam name="TResult">Responses' type.</typeparam>
		/// <param name="resourcePath">Web Service resource path used for accessing responses.</param>
		/// <param name="args">Requests' arguments.</param>
		/// <returns>Valid response, if any; default(<typeparamref name="TResult" />) otherwise.</returns>
		public TResult ExecutePost<TArgs, TResult>(string resourcePath, TArgs args)
			where TResult : new()
		{
			IRestRequest request = CreateRequest(resourcePath, new[] { args });
			return ExecutePostRequest<TResult>(request);
		}

		/// <summary>
		/// Makes synchronous POST request. The post is used just to execute a command (e.g. start a report) or query a record (without caching).
		/// Queries the Web Service (with <paramref name="resourcePath" />) and returns single response.
		/// </summary>
		/// <typeparam name="TResult">Responses' type.</typeparam>
		/// <param name="resourcePath">Web Service resource path used for accessing responses.</param>
		/// <param name="arguments">Requests' arguments. Format: {0,{key:value},{key:value},.., {key:value}}</param>
		/// <returns>Valid response, if any; default(<typeparamref name="TResult" />) otherwise.</returns>
		public TResult ExecutePost<TResult>(string resourcePath, IEnumerable<KeyValuePair<string, string>> arguments)
			where TResult : new()
		{
			IRestRequest request = CreateRequest(resourcePath, arguments);
			return ExecutePostRequest<TResult>(request);
		}

		/// <summary>
		/// Sends an XML body but reads the reply as JSON, because wantXmlResponse stays false.
		/// </summary>
		public TResult ExecutePostXml<TArgs, TResult>(string resourcePath, TArgs args)
			where TResult : new()
		{
			IRestRequest request = CreateXmlRequest(resourcePath, new[] { args });
			return ExecutePostRequest<TResult>(request);
		}

		public TResult ExecutePostXml<TResult>(string resourcePath, IEnumerable<KeyValuePair<string, string>> arguments)
			where TResult : new()
		{
			IRestRequest request = CreateXmlRequest(resourcePath, arguments);
			return ExecutePostRequest<TResult>(request);
		}

		public void ExecutePostXml<TArgs>(string resourcePath, TArgs argument)
		{
			IRestRequest request;

			if (argument is IEnumerable<KeyValuePair<string, string>>)
				request = CreateXmlRequest(resourcePath, argument as IEnumerable<KeyValuePair<string, string>>);
			else
				request = CreateXmlRequest(resourcePath, new[] { argument });

			// Uses ExecuteRequest, which still requires a 200 reply with XML or JSON content type.
			request.Method = Method.POST;
			ExecuteRequest(request);
		}

		/// <summary>
		/// Makes async synchronous POST request. The post is used just to execute a command (e.g. start a report) or query a record (without caching).
		/// Queries the Web Service (with <paramref name="resourcePath" />) and returns single response.
		/// </summary>
		/// <typeparam name="TResult">Responses' type.</typeparam>
		/// <param name="resourcePath">Web Service resource path used for accessing responses.</param>
		/// <param name="arguments">Requests' arguments. Format: {0,{key:value},{key:value},.., {key:value}}</param>
		/// <param name="cancelToken">Cancellation token</param>
		/// <returns>Valid response, if any; default(<typeparamref name="TResult" />) otherwise.</returns>
		public Task<TResult> ExecutePostAsync<TResult>(string resourcePath,
			IEnumerable<KeyValuePair<string, string>> arguments, CancellationToken cancelToken = new CancellationToken())
			where TResult : new()
		{
			IRestRequest request = CreateRequest(resourcePath, arguments);
			return ExecutePostRequestAsync<TResult>(request, cancelToken: cancelToken);
		}

		/// <summary>
		/// Makes async synchronous POST request. The post is used just to execute a command (e.g. start a report) or query a record (without caching).
		/// Queries the Web Service (with <paramref name="resourcePath" />) and returns single response.
		/// </summary>
		/// <typeparam name="TResult">Responses' type.</typeparam>
		/// <param name="resourcePath">Web Service resource path used for accessing responses.</param>
		/// <param name="arguments">Requests' arguments.</param>
		/// <param name="cancelToken">Cancellation token</param>
		/// <returns>Valid response, if any; default(<typeparamref name="TResult" />) otherwise.</returns>
		public Task<TResult> ExecutePostAsync<TArgs, TResult>(
			string resourcePath, IEnumerable<TArgs> arguments, CancellationToken cancelToken = new CancellationToken())
			where TResult : new()
		{
			IRestRequest request = CreateRequest(resourcePath, arguments);
			return ExecutePostRequestAsync<TResult>(request, cancelToken: cancelToken);
		}

		/// <summary>
		/// Makes async synchronous POST request. The post is used just to execute a command (e.g. start a report) or query a record (without caching).
		/// Queries the Web Service (with <paramref name="resourcePath" />) and returns single response.
		/// </summary>
		/// <typeparam name="TResult">Responses' type.</typeparam>
		/// <param name="resourcePath">Web Service resource path used for accessing responses.</param>
		/// <param name="arguments">Requests' arguments. Format: {0,{key:value},{key:value},.., {key:value}}</param>
		/// <param name="cancelToken">Cancellation token</param>
		/// <returns>Valid response, if any; default(<typeparamref name="TResult" />) otherwise.</returns>
		public Task<TResult> ExecutePostXmlAsync<TResult>(string resourcePath,
			IEnumerable<KeyValuePair<string, string>> arguments,
			CancellationToken cancelToken = new CancellationToken())
			where TResult : new()
		{
			IRestRequest request = CreateXmlRequest(resourcePath, arguments);
			return ExecutePostRequestAsync<TResult>(request, wantXmlResponse: true, cancelToken: cancelToken);
		}

		/// <summary>
		/// Makes async synchronous POST request. The post is used just to execute a command (e.g. start a report) or query a record (without caching).
		/// Queries the Web Service (with <paramref name="resourcePath" />) and returns single response.
		/// </summary>
		/// <typeparam name="TResult">Responses' type.</typeparam>
		/// <param name="resourcePath">Web Service resource path used for accessing responses.</param>
		/// <param name="arguments">Requests' arguments. Format: {0,{key:value},{key:value},.., {key:value}}</param>
		/// <param name="cancelToken">Cancellation token</param>
		/// <returns>Valid response, if any; default(<typeparamref name="TResult" />) otherwise.</returns>
		public Task<TResult> ExecutePostXmlAsync<TArgs, TResult>(
			string resourcePath, IEnumerable<TArgs> arguments, CancellationToken cancelToken = new CancellationToken())
			where TResult : new()
		{
			IRestRequest request = CreateXmlRequest(resourcePath, arguments);
			return ExecutePostRequestAsync<TResult>(request, wantXmlResponse: true, cancelToken: cancelToken);
		}

		/// <summary>
		/// Makes synchronous request. This request should be used if other derived methods are not abled to cover the case,  
		/// e.g. POST request with a file attachment.
		/// Queries the Web Service with <paramref name="request" />.
		/// </summary>
		/// <param name="request">The request to be executed.</param>
		public void ExecuteRequest(IRestRequest request)
		{
			// Always a JSON-handling client; the untyped response is validated but never
			// deserialized.
			RestClient client = CreateClient();
			IRestResponse response = client.Execute(request);
			Exception ex = ValidateResponse(response);
			if (ex != null)
				throw ex;
			// The cookie is taken only after validation, so a failed reply throws before any
			// cookie it carries is stored.
			GetAuthenticationCookie(response);
		}

		/// <summary>
		/// Makes synchronous request. This request should be used if other derived methods are not abled to cover the case,  
		/// e.g. POST request with a file attachment.
		/// Queries the Web Service with <paramref name="request" /> and returns single response.
		/// </summary>
		/// <typeparam name="TResult">Responses' type.</typeparam>
		/// <param name="request">The request to be executed.</param>
		/// <param name="wantXmlResponse">Whether request expects to get XML file (Default=false, meaning Json).</param>
		/// <returns>Valid response, if any; default(<typeparamref name="TResult" />) otherwise.</returns>
		public TResult ExecuteRequest<TResult>(IRestRequest request, bool wantXmlResponse = false, bool skipLogin = false)
			where TResult : new()
		{
			RestClient client = CreateClient(wantXmlResponse);
			IRestResponse<TResult> response = client.Execute<TResult>(request);
			ValidateResponse(response);
			if (!skipLogin)
				GetAuthenticationCookie(response);
			return response.Data;
		}

		/// <summary>
		/// Makes Get request. (synchronous)
		/// Queries the Web Service and returns single response.
		/// </summary>
		/// <typeparam name="Tresult">Responses' type.</typeparam>
		/// <param name="request">The request to be executed.</param>
		/// <param name="wantXmlResponse">Whether request expects to get XML file (Default=false, meaning Json).</param>
		/// <returns>Valid response, if any; default(<typeparamref name="Tresult" />) otherwise.</returns>
		public Tresult ExecuteGetRequest<Tresult>(IRestRequest request, bool wantXmlResponse = false, bool skipLogin = false)
			where Tresult : new()
		{
			request.Method = Method.GET;
			return ExecuteRequest<Tresult>(request, wantXmlResponse, skipLogin);
		}

		/// <summary>
		/// Makes async Get request.
		/// Queries the Web Service and returns single response.
		/// </summary>
		/// <typeparam name="TResult">Responses' type.</typeparam>
		/// <param name="request">The request to be executed.</param>
		/// <param name="wantXmlResponse">Whether request expects to get XML file (Default=false, meaning Json).</param>
		/// <param name="cancelToken">Cancellation token</param>
		/// <returns>Valid response, if any; default(<typeparamref name="TResult" />) otherwise.</returns>
		public async Task<TResult> ExecuteGetRequestAsync<TResult>(
			IRestRequest request, bool wantXmlResponse = false, CancellationToken cancelToken = new CancellationToken())
			where TResult : new()
		{
			RestClient client = CreateClient(wantXmlResponse);
			IRestResponse<TResult> response = await client.ExecuteGetAsync<TResult>(request, cancelToken);
			ValidateResponse(response);
			GetAuthenticationCookie(response);
			return response.Data;
		}

		/// <summary>
		/// Makes Post request.
		/// Queries the Web Service and returns single response.
		/// </summary>
		/// <typeparam name="TResult">Responses' type.</typeparam>
		/// <param name="request">The request to be executed.</param>
		/// <param name="wantXmlResponse">Whether request expects to get XML file (Default=false, meaning Json).</param>
		/// <returns>Valid response, if any; default(<typeparamref name="TResult" />) otherwise.</returns>
		public TResult ExecutePostRequest<TResult>(IRestRequest request, bool wantXmlResponse = false)
			where TResult : new()
		{
			request.Method = Method.POST;
			return ExecuteRequest<TResult>(request, wantXmlResponse);
		}

		/// <summary>
		/// Makes async Post request.
		/// Queries the Web Service and returns single response.
		/// </summary>
		/// <typeparam name="TResult">Responses' type.</typeparam>
		/// <param name="request">The request to be executed.</param>
		/// <param name="wantXmlResponse">Whether request expects to get XML file (Default=false, meaning Json).</param>
		/// <param name="cancelToken">Cancellation token</param>
		/// <returns>Valid response, if any; default(<typeparamref name="TResult" />) otherwise.</returns>
		public async Task<TResult> ExecutePostRequestAsync<TResult>(
			IRestRequest request, bool wantXmlResponse = false, CancellationToken cancelToken = new CancellationToken())
			where TResult : new()
		{
			RestClient client = CreateClient(wantXmlResponse);
			IRestResponse<TResult> response = await client.ExecutePostAsync<TResult>(request, cancelToken);
			ValidateResponse(response);
			GetAuthenticationCookie(response);
			return response.Data;
		}

		#endregion
		# region Methods for creating requests' objects

		/// <summary>
		/// Creates <see cref="IRestRequest"/> object with XML content format.
		/// </summary>
		/// <typeparam name="TArgs">Requests' type.</typeparam>
		/// <param name="resourcePath">Web Service resource path used for accessing responses.</param>
		/// <param name="bodyArguments">Requests' arguments.</param>
		/// <returns>Request without HttpMethod.</returns>
		public IRestRequest CreateXmlRequest<TArgs>(string resourcePath, IEnumerable<TArgs> bodyArguments)
		{
			IRestRequest request = CreateRequest(resourcePath, true);

			AddXmlBody(request, bodyArguments);

			return request;
		}

		public IRestRequest CreateXmlRequest(string resourcePath, IEnumerable<KeyValuePair<string, string>> queryArguments)
		{
			IRestRequest request = CreateRequest(resourcePath, true);

			AddParameters(request, queryArguments);

			return request;
		}
		/// <summary>
		/// Creates <see cref="IRestRequest"/> object.
		/// </summary>
		/// <param name="resourcePath">Web Service resource path used for accessing responses.</param>
		/// <param name="xmlRequest"></param>
		/// <returns>Request without HttpMethod.</returns>
		public IRestRequest CreateRequest(string resourcePath, bool xmlRequest = false)
		{
			// A leading "/" bypasses BaseRoute; e.g. "reports" with BaseRoute "api/" becomes
			// "api/reports", while "/health" stays "/health".
			string trueResourcePath = resourcePath.StartsWith("/") ? resourcePath : (BaseRoute + resourcePath);

			var request = xmlRequest
					? new RestRequest(trueResourcePath)
						{RequestFormat = DataFormat.Xml, XmlSerializer = new RestSharpSystemXmlSerializer()}
					: new RestRequest(trueResourcePath)
						{RequestFormat = DataFormat.Json, JsonSerializer = new RestSharpJsonNetSerializer()};

			// Every request carries both version headers; a null version is passed to RestSharp as
			// given.
			request.AddHeaders(
				new[] {GetKeyValue("Excel-Version", _excelVersion), GetKeyValue("Report-Designer-Version", _clientVersion)});

			return request;
		}

        private static KeyValuePair<string, string> GetKeyValue(string key, string value)
        {
			// Header names get the LOG_AI_ prefix, e.g. "Excel-Version" is sent as
			// "LOG_AI_Excel-Version".
			return new KeyValuePair<string, string>("LOG_AI_" + key, value);
        }

        /// <summary>
        /// Creates <see cref="IRestRequest"/> object with Json content format.
        /// </summary>
        /// <typeparam name="TArgs">Requests' type.</typeparam>
        /// <param name="resourcePath">Web Service resource path used for accessing responses.</param>
        /// <param name="bodyArguments">Requests' arguments.</param>
        /// <returns>Request without HttpMethod.</returns>
        public IRestRequest CreateRequest<TArgs>(string resourcePath, IEnumerable<TArgs> bodyArguments)
		{
			IRestRequest request = CreateRequest(resourcePath);

			// Each element adds its own JSON body; with more than one element, how RestSharp
			// combines them is left to RestSharp.
			AddJsonBody(request, bodyArguments);

			return request;
		}

        /// <summary>
        /// Creates <see cref="IRestRequest"/> object with all request's arguments passed as a query string.
        /// </summary>
        /// <param name="resourcePath">Web Service resource path used for accessing responses.</param>
        /// <param name="queryArguments">Request parameters.</param>
        /// <returns>Request without HttpMethod.</returns>
        public IRestRequest CreateRequest(string resourcePath, IEnumerable<KeyValuePair<string, string>> queryArguments)
		{
			IRestRequest request = CreateRequest(resourcePath);

			AddParameters(request, queryArguments);

			return request;
		}

		#endregion

		#region Utility methods

		/// <summary>
		/// Adds all arguments from parameter <paramref name="queryArguments" /> to given <paramref name="request" />. 
		/// Every <see cref="KeyValuePair{TKey,TValue}" /> with value equal to NULL shall be skipped.
		/// </summary>
		/// <param name="request">Request.</param>
		/// <param name="queryArguments">Query arguments.</param>
		private static void AddParameters(IRestRequest request, IEnumerable<KeyValuePair<string, string>> queryArguments)
		{
			// Pairs with a null value are dropped entirely, while empty strings are still sent as
			// "key=".
			foreach (KeyValuePair<string, string> queryArgument in queryArguments.Where(i => i.Value != null))
				request.AddParameter(queryArgument.Key, queryArgument.Value, ParameterType.QueryString);
		}

		/// <summary>
		/// Adds all arguments from parameter <paramref name="bodyArguments" /> to given <paramref name="request" />.
		/// </summary>
		/// <param name="request">Request.</param>
		/// <param name="bodyArguments">Requests's body arguments.</param>
		private static void AddXmlBody<TArgs>(IRestRequest request, IEnumerable<TArgs> bodyArguments)
		{
			foreach (TArgs bodyArgument in bodyArguments)
				request.AddXmlBody(bodyArgument);
		}

		/// <summary>
		/// Adds all arguments from parameter <paramref name="bodyArguments" /> to given <paramref name="request" />.
		/// </summary>
		/// <param name="request">Request.</param>
		/// <param name="bodyArguments">Requests's body arguments.</param>
		private static void AddJsonBody<TArgs>(IRestRequest request, IEnumerable<TArgs> bodyArguments)
		{
			foreach (TArgs bodyArgument in bodyArguments)
				request.AddJsonBody(bodyArgument);
		}

		/// <summary>
		/// Creates RestSharp <see cref="RestClient" /> with serialization format set to JSON.
		/// </summary>
		/// <returns>Client.</returns>
		private RestClient CreateClient(bool wantXmlResponse = false)
		{
			// A new client per request; it shares the current cookie container, so cookies
			// received later replace the reference but do not alter clients already created.
			var client = new RestClient(Url) { CookieContainer = _cookieContainer };
			// Removes RestSharp's default handlers so only the one format below is deserialized; a
			// reply of the other type leaves Data null.
			client.ClearHandlers();
			if (wantXmlResponse)
				client.AddHandler("application/xml", () => new RestSharpSystemXmlSerializer());
			else
				client.AddHandler("application/json", () => new RestSharpJsonNetSerializer());
			return client;
		}

		/// <summary>
		/// Gets authentication HTTP cookie that is required for accessing most operations exposed by Web Service.
		/// </summary>
		/// <param name="response">Response.</param>
		private void GetAuthenticationCookie(IRestResponse response)
		{
			// SingleOrDefault throws if the reply holds two cookies with this name.
			RestResponseCookie cookie = response.Cookies.SingleOrDefault(x => x.Name == ".AspNet.Cookies");

			if (cookie != null)
			{
				// A fresh container replaces the old one, so only the latest authentication cookie
				// is sent.
				_cookieContainer = new CookieContainer();
				_cookieContainer.Add(new Cookie(cookie.Name, cookie.Value, cookie.Path, cookie.Domain));
			}
		}

		/// <summary>
		/// Validates server response, throws <see cref="ServerCommunicationException" /> if invalid.
		/// </summary>
		/// <typeparam name="T">Response type.</typeparam>
		/// <param name="response">Response.</param>
		/// <param name="contentExpected">FInd more precise description from caller whether response content is expected, 
		/// it might cause different response <see cref="HttpStatusCode"/></param>
		private static void ValidateResponse<T>(IRestResponse<T> response, bool contentExpected = true, bool logError = true)
		{
			Exception ex = ValidateResponse((IRestResponse)response, contentExpected, logError);

			// A successful status with null Data is an error only when content was expected.
			if (ex == null && response.Data == null && contentExpected)
			{
				ex = new WebResponseException("Response was OK, but no data was received.", response.StatusCode);
				if (logError)
					Logger.Global.LogError(ex);
			}

			if (ex != null)
				throw ex;
		}

		/// <summary>
		/// Validates server response, returns <see cref="ServerCommunicationException" /> if invalid, null otherwise.
		/// </summary>
		/// <param name="response">Response.</param>
		/// <param name="contentExpected">FInd more precise description from caller whether response content is expected, 
		/// it might cause different response <see cref="HttpStatusCode"/></param>
		private static Exception ValidateResponse(IRestResponse response, bool contentExpected = true, bool logError = true)
		{
			Exception ex = null;

			// Checks run in order and stop at the first failure: transport error, incomplete
			// response, then HTTP status and content type.
			if (response.ErrorException != null)
				ex = new ServerCommunicationException(response.ErrorMessage, response.ErrorException);

			if (ex == null && response.ResponseStatus != ResponseStatus.Completed)
				ex = new ServerCommunicationException("Response status from " + response.ResponseUri + " was: " +
				                                      response.ResponseStatus);

			if (ex == null)
			{
				// With content expected only 200 passes; otherwise only 204 passes, so a 200 is
				// then treated as unexpected.
				HttpStatusCode okStatus = contentExpected 
					? HttpStatusCode.OK
					: HttpStatusCode.NoContent;

				ErrorAlert errorAlert = null;

				// A 200 with a content type other than XML or JSON, such as an HTML login page, is
				// also rejected.
				if (response.StatusCode != okStatus ||
				    (contentExpected && !response.ContentType.StartsWith("application/xml") &&
				     !response.ContentType.StartsWith("application/json")))
				{
					// ContentType is assumed non-null here; ContentLength -1 (unknown) still tries
					// to read an error body.
					if (response.ContentLength != 0)
					{
						if (response.ContentType.StartsWith("application/xml"))
							errorAlert = new XmlDeserializer().Deserialize<ErrorAlert>(response);
						else if (response.ContentType.StartsWith("application/json"))
							errorAlert = new JsonSerializer().Deserialize<ErrorAlert>(response);

						// A real server fault always carries ServerTime, so a default DateTime
						// means the body was not an ErrorAlert and the raw content is kept
						// instead.
						if (errorAlert == null || errorAlert.ServerTime == DateTime.MinValue)
						{
							errorAlert =
								new ErrorAlert
								{
									ErrorInfo =
										new ErrorInfo
										{ Message = response.Content, ExceptionType = "UnknownResponseContentException" }
								};
						}
					}

					string R = Environment.NewLine;
					ex = new WebResponseException(
						String.Format("Unexpected response: {0} {1}.{2}Url: {3}", (int)response.StatusCode,
							response.StatusCode, R, response.ResponseUri), response.StatusCode, errorAlert);
				}
			}

			if (ex != null && logError)
			{
				Logger.Global.LogError(ex);
				// Content is escaped because it is passed as a format argument-bearing message and
				// may contain braces.
				Logger.Global.LogError("Reponse status: {0} Content: {1}", response.ResponseStatus,
					response.Content.EscapeFormatString());
			}

			return ex;
		}

		#endregion
    }
}
