/*
 * Replaces Web API's controller selection so that controllers sharing a class name in different
 * namespaces can coexist. On first use it builds a case-insensitive map from a "segment.Name" key
 * to a descriptor for each controller type the configured resolvers find. SelectController reads
 * the attribute-routed action chosen for the request and keeps the descriptors whose
 * ControllerName equals that action's controller name. When several remain, it picks the first
 * controller that declares a public method whose route name or method name matches the action.
 * Configure installs an instance as the configuration's selector service.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Dispatcher;
using System.Web.Http.Routing;
using RestSharp.Extensions;

namespace WelraTro.Toolkit.Web.Http
{
    /// <see cref="http://aspnetwebstack.codeplex.com/discussions/267764" />
    public class NamespaceHttpControllerSelector : IHttpControllerSelector
    {
        #region Static

        #region NamespaceRouteName

        private const string NamespaceKey = "namespace";

        #endregion

        #region ControllerRouteName

        private const string ControllerKey = "controller";

        #endregion

        #region Configure(...)

        /// <summary>
        /// Puts a new selector bound to config in place of the registered IHttpControllerSelector;
        /// the controller map is not built until the first selection or mapping call.
        /// </summary>
        public static void Configure(HttpConfiguration config)
        {
            var selector = new NamespaceHttpControllerSelector(config);
            config.Services.Replace(typeof(IHttpControllerSelector), selector);
        }

        #endregion

        #region GetRouteVariable<T>(...)

        /// <summary>
        /// Returns the named route value cast to T, or default(T) when the key is absent; a value
        /// of another type makes the cast throw.
        /// </summary>
        private static T GetRouteVariable<T>(IHttpRouteData routeData, string name)
        {
            object result = null;
            if (((IDictionary<string, object>)routeData.Values).TryGetValue(name, out result))
            {
                return (T)result;
            }
            return default(T);
        }

        #endregion

        #endregion

        #region Fields

        private readonly HttpConfiguration _configuration;
        /// <summary>
        /// Built at most once, on first access from SelectController or GetControllerMapping, using
        /// Lazy's default thread-safe mode, and shared by all later calls.
        /// </summary>
        private readonly Lazy<Dictionary<string, HttpControllerDescriptor>> _controllers;
        private readonly HashSet<string> _duplicates;

        #endregion

        #region InitializeControllerDictionary()

        /// <summary>
        /// Built lazily on first use. A namespace with fewer than two segments uses its only
        /// segment (empty for the global namespace), and a type name shorter than the suffix makes
        /// Remove throw.
        /// </summary>
        private Dictionary<string, HttpControllerDescriptor> InitializeControllerDictionary()
        {
            var dictionary = new Dictionary<string, HttpControllerDescriptor>(StringComparer.OrdinalIgnoreCase);

            IAssembliesResolver assembliesResolver = _configuration.Services.GetAssembliesResolver();
            IHttpControllerTypeResolver controllersResolver = _configuration.Services.GetHttpControllerTypeResolver();
            ICollection<Type> controllerTypes = controllersResolver.GetControllerTypes(assembliesResolver);
            foreach (Type t in controllerTypes)
            {
                // Example: Api.V2.Controllers.UsersController gives segments Api, V2, Controllers
                // and the key V2.Users; a type in no namespace gives the key .Users.
                var segments = (t.Namespace ?? String.Empty).Split(Type.Delimiter);

                // For the dictionary key, strip "Controller" from the end of the type name.
                // This matches the behavior of DefaultHttpControllerSelector.
                string controllerName = t.Name.Remove(t.Name.Length - DefaultHttpControllerSelector.ControllerSuffix.Length);

                // Key format is "namespace.controller", using the next-to-last namespace segment,
                // or the only segment when there is just one
                string keyName = String.Format(CultureInfo.InvariantCulture, "{0}.{1}",
                    segments.Length > 1 ? segments[segments.Length - 2] : segments[0],
                    controllerName);

                // Descriptors are named with the full type name, suffix included. A later type
                // with the same key overwrites an earlier one because the indexer assigns rather
                // than adds.
                dictionary[keyName] = new HttpControllerDescriptor(_configuration, t.Name, t);
            }

            // Keeps the first entry for each distinct descriptor value, and the rebuilt dictionary
            // uses the default case-sensitive comparer.
            return dictionary
                .GroupBy(d => d.Value)
                .Select(g => g.First())
                .ToDictionary(g => g.Key, g => g.Value);
        }

        #endregion

        #region Constructors

        public NamespaceHttpControllerSelector(HttpConfiguration config)
        {
            _configuration = config;
            _duplicates = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            _controllers = new Lazy<Dictionary<string, HttpControllerDescriptor>>(InitializeControllerDictionary);
        }

        #endregion

        #region SelectController(...)

        public HttpControllerDescriptor SelectController(HttpRequestMessage request)
        {
            // Each missing piece of routing information below ends selection with a 404.
            var data = request.GetRouteData();
            if (data == null)
            {
                // throw a *special* HttpResponseException that ASP.Net WebApi will catch
                throw new HttpResponseException(System.Net.HttpStatusCode.NotFound);
            }

            // Only the first attribute-route match is examined; its "actions" data token holds the
            // candidate actions, and only the first of those is used.
            var subRoute = data.GetSubRoutes().FirstOrDefault();
            if (subRoute == null)
            {
                throw new HttpResponseException(System.Net.HttpStatusCode.NotFound);
            }

            var actions = subRoute.Route?.DataTokens["actions"] as HttpActionDescriptor[];
            if (actions == null)
            {
                throw new HttpResponseException(System.Net.HttpStatusCode.NotFound);
            }

            var controllerDescriptor = actions[0]?.ControllerDescriptor;
            if (controllerDescriptor == null)
            {
                throw new HttpResponseException(System.Net.HttpStatusCode.NotFound);
            }

            var controllerName = controllerDescriptor.ControllerName;
            if (controllerName == null)
            {
                throw new HttpResponseException(System.Net.HttpStatusCode.NotFound);
            }

            // Names are compared with ordinal, case-sensitive equality.
            var matching = _controllers.Value.Where(d => d.Value.ControllerName == controllerName).ToList();
            if (!matching.Any())
            {
                throw new HttpResponseException(System.Net.HttpStatusCode.NotFound);
            }
            if (matching.Count() == 1)
            {
                return matching.FirstOrDefault().Value;
            }

            var methodName = actions[0]?.ActionName;
            if (methodName == null)
            {
                throw new HttpResponseException(System.Net.HttpStatusCode.NotFound);
            }

            // Candidates are tried in map order. A method wins if its RouteAttribute Name equals
            // the action name, or if it has no route name and its own name matches. Example: if
            // candidates A and B are both named Users and only B has a public Get, action Get
            // returns B.
            foreach (var cd in matching)
            {
                var methods = cd.Value.ControllerType.GetMethods();
                foreach (var mi in methods)
                {
                    var attr = mi.GetAttribute<RouteAttribute>();
                    var attrName = attr?.Name;

                    if (attrName == methodName)
                    {
                        return cd.Value;
                    }

                    if (attrName == null && mi.Name == methodName)
                    {
                        return cd.Value;
                    }
                }
            }

            // No method matched, so the first candidate is used.
            return matching.FirstOrDefault().Value;
        }

        #endregion

        #region GetControllerMapping()

        /// <summary>
        /// Returns the lazily built map itself, building it on the first call.
        /// </summary>
        public IDictionary<string, HttpControllerDescriptor> GetControllerMapping()
        {
            return _controllers.Value;
        }

        #endregion
    }
}
