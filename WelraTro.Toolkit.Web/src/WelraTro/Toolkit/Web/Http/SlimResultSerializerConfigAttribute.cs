/*
 * Applied per controller class, it swaps the JSON and XML formatters in the controller's settings
 * for fresh unindented ones. Each formatter is added even when none was there before. JSON is
 * handled first, so both end up at the end of the collection with JSON ahead of XML.
 */
using System;
using System.Net.Http.Formatting;
using System.Web.Http.Controllers;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace WelraTro.Toolkit.Web.Http
{
    /// <summary>
    /// Replaces the Json and Xml formatters with compact, unindented ones; Json omits null and default values.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SlimResultSerializerConfigAttribute : Attribute, IControllerConfiguration
    {
        public void Initialize(HttpControllerSettings controllerSettings, HttpControllerDescriptor controllerDescriptor)
        {
            ReplaceOrAddJsonFormatter(controllerSettings);
            ReplaceOrAddXmlFormatter(controllerSettings);
        }

        void ReplaceOrAddXmlFormatter(HttpControllerSettings controllerSettings)
        {
            var xmlFormatter = controllerSettings.Formatters.XmlFormatter;
            if (xmlFormatter != null)
            {
                controllerSettings.Formatters.Remove(xmlFormatter);
            }
            // UseXmlSerializer makes the formatter use XmlSerializer instead of the default
            // DataContractSerializer, so XML attributes and the XmlSerializer rules govern the
            // output.
            xmlFormatter = new XmlMediaTypeFormatter
            {
                Indent = false,
                UseXmlSerializer = true,
            };
            controllerSettings.Formatters.Add(xmlFormatter);
        }

        static void ReplaceOrAddJsonFormatter(HttpControllerSettings controllerSettings)
        {
            var jsonFormatter = controllerSettings.Formatters.JsonFormatter;
            if (jsonFormatter != null)
            {
                controllerSettings.Formatters.Remove(jsonFormatter);
            }
            // The new settings start from defaults, and nothing from the removed formatter is
            // kept.
            jsonFormatter = new JsonMediaTypeFormatter();
            jsonFormatter.SerializerSettings.Formatting = Newtonsoft.Json.Formatting.None;
            jsonFormatter.SerializerSettings.ContractResolver = new JsonContractResolver(jsonFormatter);
            jsonFormatter.SerializerSettings.NullValueHandling = NullValueHandling.Ignore;
            // Values equal to their type's default are dropped along with nulls, so an int 0 or a
            // false bool is omitted from the output.
            jsonFormatter.SerializerSettings.DefaultValueHandling = DefaultValueHandling.Ignore;
            // Enums are written as their member names rather than as numbers.
            jsonFormatter.SerializerSettings.Converters.Add(new StringEnumConverter());
            controllerSettings.Formatters.Add(jsonFormatter);
        }
    }
}
