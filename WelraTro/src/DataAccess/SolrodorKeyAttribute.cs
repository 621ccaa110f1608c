/*
 * Marker attribute allowed only on properties; it carries no data.
 */
using System;

namespace WelraTro.DataAccess
{
    [AttributeUsage(AttributeTargets.Property)]
    public class SolrodorKeyAttribute : Attribute
    {
    }
}
