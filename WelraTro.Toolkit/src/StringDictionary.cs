/*
 * Serializes a string-to-string dictionary as flat XML. Each entry becomes an ItemName element
 * whose KeyName attribute holds the key and whose text holds the value. For example, {"a":"1"}
 * with the defaults writes <Item name="a">1</Item>. Reading needs the same ItemName and KeyName
 * that were used for writing, or no items are recognised. The constructors that take a comparer
 * pass it to the base Dictionary, so they control key matching on read.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace WelraTro.Toolkit
{
    /// <summary>
    /// Dictionary that implements <see cref="IXmlSerializable"/> interface.
    /// </summary>
    public class StringDictionary 
        : Dictionary<string, string>, IXmlSerializable
    {
        /// <summary>
        /// Gets or sets name of items.
        /// </summary>
        public string ItemName { get; set; } = "Item";

        /// <summary>
        /// Gets or sets name for attribute that stores value key.
        /// </summary>
        public string KeyName { get; set; } = "name";

        /// <summary>
        /// Initializes
        /// </summary>
        public StringDictionary()
        {
        }

        /// <summary>
        /// Initializes
        /// </summary>
        public StringDictionary(IDictionary<string, string> dict)
            : base(dict)
        {
        }

        /// <summary>
        /// Initializes
        /// </summary>
        public StringDictionary(IDictionary<string, string> dict, IEqualityComparer<string> comparer)
            : base(dict, comparer)
        {
        }

        /// <summary>
        /// Initializes
        /// </summary>
        public StringDictionary(IDictionary<string, string> dict, string itemName, string keyName)
            : this(dict, itemName, keyName, null)
        {
        }

        /// <summary>
        /// Initializes
        /// </summary>
        public StringDictionary(IDictionary<string, string> dict, string itemName, string keyName, IEqualityComparer<string> comparer)
            : base(dict, comparer)
        {
            ItemName = itemName;
            KeyName = keyName;
        }

        /// <summary>
        /// Initializes
        /// </summary>
        public StringDictionary(string itemName, string keyName)
            : this(itemName, keyName, null)
        {
        }

        /// <summary>
        /// Initializes
        /// </summary>
        public StringDictionary(string itemName, string keyName, IEqualityComparer<string> comparer)
            : base(comparer)
        {
            ItemName = itemName;
            KeyName = keyName;
        }

        /// <summary>
        /// Initializes
        /// </summary>
        protected StringDictionary(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #region IXmlSerializable Members

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            // A self-closing wrapper has no content, so the reader only advances past it.
            if (!reader.IsEmptyElement)
            {
                reader.ReadStartElement();
                // The loop ends at the first child with another name, and ReadEndElement then
                // expects the wrapper's closing tag.
                while (reader.IsStartElement(ItemName))
                {
                    var key = reader.GetAttribute(KeyName);
                    // ReadElementString returns the item's text and moves past its end tag,
                    // leaving the reader on the next sibling. An empty item yields "".
                    var value = reader.ReadElementString();
                    // A duplicate key in the XML throws from Dictionary.Add, and a missing key
                    // attribute gives a null key, which Add rejects.
                    Add(key, value);
                }
                reader.ReadEndElement();
            }
            else
            {
                reader.Read();
            }
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            foreach (KeyValuePair<string, string> kvp in this)
            {
                writer.WriteStartElement(ItemName);
                writer.WriteAttributeString(KeyName, kvp.Key);
                // A null value writes no text, so it reads back as an empty string rather than
                // null.
                writer.WriteString(kvp.Value);
                writer.WriteEndElement();
            }
        }

        #endregion
    }
}
