/*
 * Sets up Web API attribute routing through one shared DeveloperDirectRouteProvider and enables
 * CORS, so GetRoutes can later list every attribute route that was mapped.
 */
using System.Collections.Generic;
using System.Web.Http;
using System.Web.Http.Cors;
using System.Web.Http.Routing;

namespace WelraTro.Toolkit.Web
{
    public class WebApiDeveloperHelper
    {
        public static DeveloperDirectRouteProvider _developerDirectRouteProvider = new DeveloperDirectRouteProvider();

        public static void Configure(HttpConfiguration config)
        {
            config.MapHttpAttributeRoutes(_developerDirectRouteProvider);

            config.EnableCors();
        }

        public static IList<RouteEntry> GetRoutes()
        {
            // Null until Web API has asked the provider for its routes.
            return _developerDirectRouteProvider.DirectRoutes;
        }
    }
}
