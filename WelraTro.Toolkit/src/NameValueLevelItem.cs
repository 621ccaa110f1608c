using System.Xml.Serialization;

namespace WelraTro.Toolkit
{
    /// <summary>
    /// Represents a name/value pair with hierarchy information.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{Name}={Value} Root={Root} Level={Level}")]
    public class NameValueLevelItem : NameValueItem
    {
        /// <summary>
        /// Name of root item. May be null.
        /// </summary>
        [XmlAttributeAttribute()]
        public string Root
        {
            get;
            set;
        }

        /// <summary>
        /// Hierarchy level of item.
        /// </summary>
        [XmlAttributeAttribute()]
        public int Level
        {
            // Defaults to 0 when not set by the constructor.
            get;
            set;
        }

        /// <summary>
        ///Constructor.
        /// </summary>
        public NameValueLevelItem()
        {
        }

        /// <summary>
        ///Constructor.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="value">Value.</param>
        public NameValueLevelItem(string name, object value)
            : base(name, value)
        {
        }

        /// <summary>
        ///Constructor.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="value">Value.</param>
        /// <param name="level">Level hierarchy value.</param>
        public NameValueLevelItem(string name, object value, int level)
            : base(name, value)
        {
            // Root is not set by any constructor and stays null.
            Level = level;
        }
    }
}
