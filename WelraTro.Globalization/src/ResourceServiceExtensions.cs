using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace WelraTro.Globalization
{
    /// <summary>
    /// Resource extension methods to help you retrieve resources of a type.
    /// </summary>
    public static class ResourceServiceExtensions
    {



        #region Get Methods

        /// <summary>
        /// Gets the resource if not found, it returns defaultValue
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="service"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static T GetOrDefault<T>(this IResourceService service, string key, T defaultValue)
        {
            var value = service.Get<T>(key, CultureInfo.CurrentUICulture);

            // A stored value equal to default(T), such as 0 or false, cannot be told apart from a
            // missing resource and is also replaced by defaultValue.
            if (EqualityComparer<T>.Default.Equals(value, default(T)))
            {
                return defaultValue;
            }

            return value;
        }

        /// <summary>
        /// Gets the resource if not found, it returns defaultValue
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="service"></param>
        /// <param name="key"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public static T GetOrDefault<T>(this IResourceService service, string key, T defaultValue, CultureInfo culture)
        {
            var value = service.Get<T>(key, culture);

            if (EqualityComparer<T>.Default.Equals(value, default(T)))
            {
                return defaultValue;
            }

            return value;
        }

        /// <summary>
        /// Gets the resource value or 'content' converted to the type specified
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="service"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static T Get<T>(this IResourceService service, string key)
        {
            return service.Get<T>(key, CultureInfo.CurrentUICulture);
        }

        /// <summary>
        /// Gets the resource value or 'content' converted to a type specified
        /// </summary>
        /// <typeparam name="T">Type to convert value to</typeparam>
        /// <param name="service"></param>
        /// <param name="key">Key of the string to find</param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public static T Get<T>(this IResourceService service, string key, CultureInfo culture)
        {
            var content = service.GetResource(key, culture);
            // A missing resource gives default(T) instead of throwing, though the fallback
            // callback may still throw inside GetResource.
            return content == null ? default(T) : content.GetValue<T>();
        }

        /// <summary>
        /// Gets the resource
        /// </summary>
        /// <param name="key">Key of resource</param>
        /// <param name="fallbackOnMissingResource">Default is true. Behavior to run when a resource is not found</param>
        /// <returns>The resource</returns>
        public static Resource GetResource(this IResourceService service, string key, bool fallbackOnMissingResource = true)
        {
            return service.GetResource(key, CultureInfo.CurrentUICulture, fallbackOnMissingResource);
        }

        public static string GetResourceString(this IResourceService service, string key, Dictionary<string, object> extraProperties = null)
        {
            var resource = service.GetResource(key);
            // Null when the resource is missing; ReplaceProperty passes null on.
            var result = resource?.Value;
            if (extraProperties == null)
                return result;

            return ReplaceProperty(result, extraProperties);

        }

        public static string GetResourceString(this IResourceService service, string key, CultureInfo culture, Dictionary<string, object> extraProperties = null)
        {
            var resource = service.GetResource(key, culture);
            var result = resource?.Value;
            if (extraProperties == null)
                return result;

            return ReplaceProperty(result, extraProperties);
        }

        private static string ReplaceProperty(string content, Dictionary<string, object> extraProperties)
        {
            if (extraProperties == null || content == null)
                return content;

            var result = content;
            // Matches each brace-enclosed name, so "Hi {Name}" with Name = "Ann" becomes "Hi Ann".
            var matches = Regex.Matches(content, @"{([^}]+)}");
            if (matches.Count > 0)
            {
                foreach (Capture match in matches)
                {
                    var propertyName = match.Value.Trim(new char[] { '{', '}' });
                    if (extraProperties.ContainsKey(propertyName))
                    {
                        object value = extraProperties[propertyName];
                        // Only string values are substituted; other types leave the placeholder in
                        // place.
                        if (value is string)
                        {
                            // Replace swaps every copy of the placeholder, so repeated matches of
                            // the same name change nothing more.
                            result = result.Replace(match.Value, value.ToString());
                        }
                    }
                }
            }
            return result;
        }


        #endregion

        #region Exception Methods

        /// <summary>
        /// Gets the user friendly text provided by the exception
        /// </summary>        
        /// <param name="service"></param>
        /// <param name="exception"></param>
        public static string GetExceptionMessage(this IResourceService service, Exception exception)
        {
            // Exceptions that are not user-friendly show their raw message.
            if (!(exception is IUserFriendlyException ofException))
            {
                return exception.Message;
            }

            // The exception message serves as the resource key, looked up in the current UI
            // culture.
            var appResourcestring = ofException.ResourceString == null ? null : service.GetResource(ofException.ResourceString);
            if (appResourcestring != null)
            {
                return ofException.Format(appResourcestring.Value);
            }

            // Used when no resource exists for the key.
            return ofException.TechnicalText;
        }

        #endregion
    }
}
