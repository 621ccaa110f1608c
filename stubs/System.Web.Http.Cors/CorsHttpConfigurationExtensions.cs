// Stand-in for Microsoft.AspNet.WebApi.Cors' HttpConfiguration.EnableCors(): answers preflights and marks cross-origin responses.
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace System.Web.Http.Cors
{
    public static class CorsHttpConfigurationExtensions
    {
        public static void EnableCors(this HttpConfiguration httpConfiguration)
        {
            httpConfiguration.MessageHandlers.Add(new CorsMessageHandler());
        }

        private class CorsMessageHandler : DelegatingHandler
        {
            /// <summary>
            /// Every origin is allowed here, echoing the requested method and headers, whereas the
            /// real EnableCors() grants only what [EnableCors] attributes or a registered policy
            /// allow.
            /// </summary>
            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                if (!request.Headers.TryGetValues("Origin", out var origins))
                {
                    return await base.SendAsync(request, cancellationToken);
                }

                HttpResponseMessage response;
                if (request.Method == HttpMethod.Options && request.Headers.TryGetValues("Access-Control-Request-Method", out var methods))
                {
                    response = request.CreateResponse(HttpStatusCode.OK);
                    response.Headers.Add("Access-Control-Allow-Methods", methods.First());
                    if (request.Headers.TryGetValues("Access-Control-Request-Headers", out var headers))
                    {
                        response.Headers.Add("Access-Control-Allow-Headers", headers.First());
                    }
                }
                else
                {
                    response = await base.SendAsync(request, cancellationToken);
                }

                response.Headers.Add("Access-Control-Allow-Origin", origins.First());
                return response;
            }
        }
    }
}
