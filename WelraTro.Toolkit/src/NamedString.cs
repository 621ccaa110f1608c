using System.Diagnostics;
using System.Xml.Serialization;

namespace WelraTro.Toolkit
{
    /// <summary>
    /// Represent a string with a name.
    /// </summary>
    [DebuggerDisplay("{Name}={Value}")]
    public class NamedString : NamedObject
    {
        /// <summary>
        /// Gets the value of item.
        /// </summary>
        [XmlText]
        public string Value { get; set; }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            return Hash.GetCode(Name, Value);
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" /> is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///     <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            var item = obj as NamedString;
            if (item == null)
            {
                return false;
            }

            // Both name and value must match exactly, with ordinal string equality.
            return Name == item.Name && Value == item.Value;
        }
    }
}
