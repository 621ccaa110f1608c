/*
 * A Json.NET contract resolver that camel-cases property names only for members of a class marked
 * with JsonCamelCaseAttribute, or members with no declaring type; all others keep their normal
 * names. ToCamelCase lowercases just the first character, so "UserName" becomes "userName" and
 * "URL" becomes "uRL".
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Reflection;

namespace WelraTro.Toolkit.Json
{
    public class FilteredCamelCasePropertyNamesContractResolver : DefaultContractResolver
    {
        private string ToCamelCase(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            // quit early if the first character is already lower case
            var firstChar = value[0];
            if (char.IsLower(firstChar))
                return value;

            firstChar = char.ToLowerInvariant(firstChar);
            return string.Concat(firstChar.ToString(), value.Substring(1));
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);
            if (member.DeclaringType == null)
            {
                property.PropertyName = ToCamelCase(property.PropertyName);
            }
            else if (member.DeclaringType.GetCustomAttribute<JsonCamelCaseAttribute>() != null)
            {
                property.PropertyName = ToCamelCase(property.PropertyName);
            }

            return property;
        }
    }
}
