/*
 * Marker attribute with no members, allowed once per property and inherited.
 */
using System;

namespace WelraTro.Events
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class NotificationIndexAttribute : Attribute
    {
    }
}
