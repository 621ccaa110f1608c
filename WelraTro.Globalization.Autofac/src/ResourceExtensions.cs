/*
 * Fills {name} tokens in a resource value from a dictionary, replacing only tokens whose value is
 * a string; unknown tokens and non-string values stay as written, and a null dictionary returns
 * the value unchanged.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace WelraTro.Globalization
{
    public static class ResourceExtensions
    {
        public static string ReplaceProperties(this Resource resource, IReadOnlyDictionary<string, object> extraProperties)
        {
            if (extraProperties == null)
            {
                return resource.Value;
            }

            var resourceContent = resource.Value;
            // Example: "Hi {who}, {who}!" with who set to "World" becomes "Hi World, World!";
            // Replace swaps every occurrence at the first match, so the second match finds nothing
            // left, and an empty {} is never matched.
            var matches = Regex.Matches(resourceContent, "{([^}]+)}");
            if (matches.Count > 0)
            {
                foreach (Capture match in matches)
                {
                    var tokenWithoutBrackets = match.Value.Trim('{', '}');
                    if (extraProperties.ContainsKey(tokenWithoutBrackets))
                    {
                        var tokenValue = extraProperties[tokenWithoutBrackets];

                        if (tokenValue is string)
                        {
                            resourceContent = resourceContent.Replace(match.Value, tokenValue.ToString());
                        }
                    }
                }
            }

            return resourceContent;
        }
    }
}
