/*
 * Wraps Web API's default attribute-route discovery and records every route it yields in
 * DirectRoutes so they can be listed later.
 */
using System.Collections.Generic;
using System.Web.Http.Controllers;
using System.Web.Http.Routing;
using System.Linq;

namespace WelraTro.Toolkit.Web
{
    public class DeveloperDirectRouteProvider : IDirectRouteProvider
    {
        public IList<RouteEntry> DirectRoutes { get; private set; }

        public IReadOnlyList<RouteEntry> GetDirectRoutes(HttpControllerDescriptor controllerDescriptor, IReadOnlyList<HttpActionDescriptor> actionDescriptors,
            IInlineConstraintResolver constraintResolver)
        {
            var newRoutes = new DefaultDirectRouteProvider().GetDirectRoutes(controllerDescriptor, actionDescriptors, constraintResolver);

            if (DirectRoutes == null)
            {
                DirectRoutes = newRoutes.ToList();
            }
            else
            {
                // Union drops entries already recorded, so a controller seen twice does not
                // duplicate its routes.
                DirectRoutes = DirectRoutes.Union(newRoutes).ToList();
            }

            // Only this call's routes are returned, so Web API registers exactly what the default
            // provider found.
            return newRoutes;
        }
    }
}
