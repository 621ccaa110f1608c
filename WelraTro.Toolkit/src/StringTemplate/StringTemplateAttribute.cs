/*
 * IgnoreTokenAttribute on a public member removes it from the type cache's member lists, so
 * template paths cannot reach it by name.
 */
using System;

namespace WelraTro.Toolkit.StringTemplate
{
    public abstract class StringTemplateAttribute : Attribute
    {
        protected StringTemplateAttribute()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class IgnoreTokenAttribute : StringTemplateAttribute
    {
    }
}
