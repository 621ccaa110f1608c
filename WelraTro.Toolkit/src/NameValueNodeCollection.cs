using System.Xml.Serialization;

namespace WelraTro.Toolkit
{
    /// <summary>
    /// Collection of <see cref="NameValueNode"/> items.
    /// </summary>
    public class NameValueNodeCollection : NamedObjectCollection<NameValueNode>
    {
    }

    /// <summary>
    /// Represents a name/value pair that can contain a collection of other pairs.
    /// </summary>
    public class NameValueNode : NameValueItem
    {
        /// <summary>
        /// Gets nodes.
        /// </summary>
        public NameValueNodeCollection Nodes { get; } = new NameValueNodeCollection();

        /// <summary>
        ///Constructor.
        /// </summary>
        public NameValueNode()
        {
        }

        /// <summary>
        ///Constructor.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="value">Value.</param>
        public NameValueNode(string name, object value)
            : base(name, value)
        {
        }
    }
}
