using System;

namespace WelraTro.Toolkit
{
    /// <summary>
    /// Specifies the command line argument name used for this property/field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class SwitchNameAttribute : Attribute
    {
        // Fields
        public int Order;
        /// <summary>
        /// Used by CommandLineParser: a member with neither Name nor Alias is bound to the
        /// positional argument "Unnamed" + Order.
        /// </summary>
        public string? Name;
        public string? Alias;

        // Constructors
        public SwitchNameAttribute()
        {
        }

        /// <summary>
        /// Order 0 is passed along here, but it is used only when Name is null.
        /// </summary>
        public SwitchNameAttribute(string name) : this(name, 0)
        {
        }

        /// <summary>
        /// For positional arguments: Order picks which unnamed token fills this member, counting
        /// from 0.
        /// </summary>
        public SwitchNameAttribute(int order) : this(null, order)
        {
        }

        public SwitchNameAttribute(string? name, int order)
        {
            Name = name;
            Order = order;
        }
    }

    /// <summary>
    /// Excludes this property/field from being set by arguments.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class SwitchIgnoreAttribute : Attribute
    {
    }
}
