/*
 * Applied per controller class, it swaps the JSON formatter for an unindented one whose resolver
 * writes dictionary keys exactly as stored.
 */
using Newtonsoft.Json.Serialization;
using System;
using System.Net.Http.Formatting;
using System.Web.Http.Controllers;

namespace WelraTro.Toolkit.Web.Http
{
    /// <summary>
    /// Default Json to PascalCase
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PascalCaseResolverConfigAttribute : Attribute, IControllerConfiguration
    {
        public void Initialize(HttpControllerSettings controllerSettings, HttpControllerDescriptor controllerDescriptor)
        {
            var jsonFormatter = controllerSettings.Formatters.JsonFormatter;
            // A controller with no JSON formatter keeps its formatters unchanged.
            if (jsonFormatter == null)
                return;

            // The replacement is a fresh formatter, so no settings from the removed one carry
            // over, and it is appended at the end of the collection.
            controllerSettings.Formatters.Remove(jsonFormatter);
            jsonFormatter = new JsonMediaTypeFormatter();
            jsonFormatter.SerializerSettings.Formatting = Newtonsoft.Json.Formatting.None;
            jsonFormatter.SerializerSettings.ContractResolver = new PascalCaseResolver();
            controllerSettings.Formatters.Add(jsonFormatter);
        }

        public class PascalCaseResolver : DefaultContractResolver
        {
            protected override JsonDictionaryContract CreateDictionaryContract(Type objectType)
            {
                JsonDictionaryContract contract = base.CreateDictionaryContract(objectType);

                // The key resolver returns its input, so a key such as "UserId" is written as
                // "UserId".
                contract.DictionaryKeyResolver = propertyName => propertyName;

                return contract;
            }
        }

    }
}
