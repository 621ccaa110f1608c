using System.Web;
using System.Web.Http.Routing;

namespace WelraTro.Toolkit.Web.Http
{
    public static class Url
    {
        /// <summary>
        /// Returns True if it's a WebApi Request.
        /// </summary>
        /// <returns></returns>
        public static bool IsWebApiRequest()
        {
            return HttpContext.Current.Request.RequestContext.HttpContext.CurrentHandler is
                System.Web.Http.WebHost.HttpControllerHandler;
        }


        /// <summary>
        /// Resolves "~/" paths against the current application root; it needs an active
        /// HttpContext.
        /// </summary>
        public static string ContentUrl(string contentPath)
        {
            return System.Web.Mvc.UrlHelper.GenerateContentUrl(contentPath, HttpContext.Current.Request.RequestContext.HttpContext);
        }


        /// <summary>
        ///     Attempts to return the Route for the provided name
        /// </summary>
        /// <param name="routeName">Name of the route.</param>
        /// <param name="routeValues">The route values.</param>
        /// <returns></returns>
        public static string RouteUrl(string routeName, object routeValues = null)
        {
            var result = string.Empty;

            try
            {
                return new UrlHelper(HttpContext.Current.Items["MS_HttpRequestMessage"] as System.Net.Http.HttpRequestMessage).Link(routeName, routeValues);
            }
            catch
            {
                return result;
            }
        }
    }
}
