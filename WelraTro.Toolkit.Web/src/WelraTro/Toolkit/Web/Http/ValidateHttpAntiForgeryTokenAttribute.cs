/*
 * A Web API authorization filter that checks an anti-forgery token pair sent in one request header
 * before the action runs. The header value is expected as "cookieToken:formToken". On a validation
 * failure, the request is answered with 403 and the rest of the pipeline is skipped.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Helpers;
using System.Web.Http.Filters;
using System.Web.Mvc;

namespace WelraTro.Toolkit.Web.Http
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public sealed class ValidateHttpAntiForgeryTokenAttribute : System.Web.Http.Filters.FilterAttribute, System.Web.Http.Filters.IAuthorizationFilter
    {
        public Task<HttpResponseMessage> ExecuteAuthorizationFilterAsync(System.Web.Http.Controllers.HttpActionContext actionContext, CancellationToken cancellationToken, Func<Task<HttpResponseMessage>> continuation)
        {

            try
            {
                var cookieToken = "";
                var formToken = "";

                // Only the first header value is read. A value that does not split into exactly
                // two parts leaves both tokens as empty strings.
                if (actionContext.Request.Headers.TryGetValues("RequestVerificationToken", out var tokenHeaders))
                {
                    string[] tokens = tokenHeaders.First().Split(':');
                    if (tokens.Length == 2)
                    {
                        cookieToken = tokens[0].Trim();
                        formToken = tokens[1].Trim();
                    }
                }

                AntiForgery.Validate(cookieToken, formToken);
            }
            catch (HttpAntiForgeryException)
            {
                // Only HttpAntiForgeryException becomes a 403, and any other exception from
                // Validate propagates.
                actionContext.Response = new HttpResponseMessage
                {
                    StatusCode = HttpStatusCode.Forbidden,
                    RequestMessage = actionContext.ControllerContext.Request
                };

                return FromResult(actionContext.Response);
            }

            return continuation();
        }

        /// <summary>
        /// Wraps the response in an already completed task.
        /// </summary>
        private static Task<HttpResponseMessage> FromResult(HttpResponseMessage result)
        {
            var source = new TaskCompletionSource<HttpResponseMessage>();
            source.SetResult(result);
            return source.Task;
        }
    }
}
