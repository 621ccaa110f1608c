/*
 * Marker attribute; GetMatchingProperties skips any target property that carries it.
 */
using System;

namespace WelraTro.Validation.DataAnnotations
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class IgnoreInheritValidationAttribute : Attribute
    {
    }
}
