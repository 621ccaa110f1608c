/*
 * Marker attribute for classes whose own properties the filtered camel-case resolver renames.
 */
using System;

namespace WelraTro.Toolkit.Json
{
    [AttributeUsage(AttributeTargets.Class)]
    public class JsonCamelCaseAttribute : Attribute
    {
    }
}
