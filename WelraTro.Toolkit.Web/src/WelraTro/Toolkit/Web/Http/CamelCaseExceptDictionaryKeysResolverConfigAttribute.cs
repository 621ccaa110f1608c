using System.Net.Http.Formatting;
using System.Web.Http.Controllers;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace WelraTro.Toolkit.Web.Http
{

    /// <summary>
    /// Controller configured behavior, which ensures camel casing (default), but also ensures dictionary keys are kept unchanged.
    /// Also, sets enum conversion to text (instead of number).
    /// Usage: apply to controller which ought to be configured; place attribute on controller class.
    /// Reason: usually, a dictionary IDs are the keys, and camel casing would destroy upper case A, e.g. "1" -> "1", but "A" -> "a". 
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public sealed class CamelCaseExceptDictionaryKeysResolverConfigAttribute : System.Attribute, IControllerConfiguration
    {
        /// <summary>
        /// Replaces the JSON formatter for this controller only; other controllers keep the global
        /// formatter. When no JSON formatter is present, nothing changes.
        /// </summary>
        public void Initialize(HttpControllerSettings controllerSettings, HttpControllerDescriptor controllerDescriptor)
        {
            var jsonFormatter = controllerSettings.Formatters.JsonFormatter;
            if (jsonFormatter == null) return;

            // The old formatter is removed before the new one is added, so only one JSON formatter
            // remains. The new one goes to the end of the formatter list.
            controllerSettings.Formatters.Remove(jsonFormatter);
            jsonFormatter = new JsonMediaTypeFormatter
            {
                SerializerSettings =
                {
                    Formatting = Formatting.None,
                    ContractResolver =
                        new CamelCaseExceptDictionaryKeysResolver
                        {
                            NamingStrategy =
                                new Newtonsoft.Json.Serialization.CamelCaseNamingStrategy
                                {
                                    ProcessDictionaryKeys = false
                                }
                        }
                }
            };

            // Enums are written as their names, e.g. "Active" instead of 1.
            jsonFormatter.SerializerSettings.Converters.Add(new StringEnumConverter());
            controllerSettings.Formatters.Add(jsonFormatter);
        }
    }

    /// <summary>
    /// Ensures camel casing (default), but also ensures dictionary keys are kept unchanged.
    /// Reason: usually, a dictionary IDs are the keys, and camel casing would destroy upper case A, e.g. "1" -> "1", but "A" -> "a".
    /// </summary>
    public class CamelCaseExceptDictionaryKeysResolver : Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver
    {
        protected override Newtonsoft.Json.Serialization.JsonDictionaryContract CreateDictionaryContract(System.Type objectType)
        {
            Newtonsoft.Json.Serialization.JsonDictionaryContract contract = base.CreateDictionaryContract(objectType);
            // Keys come out exactly as stored, e.g. "A" stays "A", while property names are still
            // camel cased by the base resolver.
            contract.DictionaryKeyResolver = key => key;
            return contract;
        }
    }

    public static class HttpContextExtensions
    {
        /// <summary>
        /// Returns the X-Forwarded-For header exactly as sent, which may hold a comma-separated
        /// list of addresses. REMOTE_ADDR is used only when that header is missing or empty.
        /// </summary>
        public static string GetClientIp(this System.Web.HttpContext httpContext)
        {
            var ip = httpContext.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];

            if (string.IsNullOrEmpty(ip))
            {
                ip = httpContext.Request.ServerVariables["REMOTE_ADDR"];               
            }

            return ip;
        }
    }

}
