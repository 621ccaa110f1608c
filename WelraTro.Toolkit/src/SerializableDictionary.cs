/*
 * Stores a dictionary as XML: each entry becomes an ItemName element, with the key in a KeyName
 * attribute and the value serialized inside it. Each value also gets an xsi:type attribute so
 * ReadXml can choose a serializer. WriteXml and ReadXml must agree on ItemName and KeyName, and on
 * how short type names expand. A short name is written only when prefixing it with TValue's
 * namespace and assembly name rebuilds the same type. TypeResolver, if set, gets the first chance
 * to map a type name to a Type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace WelraTro.Toolkit 
{
    /// <summary>
    /// Dictionary that implements <see cref="IXmlSerializable"/> interface.
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TValue"></typeparam>
    public class SerializableDictionary<TKey, TValue>
        : Dictionary<TKey, TValue>, IXmlSerializable
    {
        /// <summary>
        /// Gets or sets a value indicating whether item values save fully qualified type information in serialized data.
        /// Default is false.
        /// </summary>
        public bool WriteFullTypeName { get; set; }

        /// <summary>
        /// Gets or sets the type resolver.
        /// </summary>
        /// <value>
        /// The type resolver.
        /// </value>
        public ITypeResolver TypeResolver { get; set; }

        /// <summary>
        /// Gets or sets name of items.
        /// </summary>
        public string ItemName { get; set; } = "Item";

        /// <summary>
        /// Gets or sets name of attribute that stores value key.
        /// </summary>
        public string KeyName { get; set; } = "key";

        /// <summary>
        /// Constructor.
        /// </summary>
        public SerializableDictionary()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SerializableDictionary(IDictionary<TKey, TValue> values)
        {
            foreach (var kvp in values)
                Add(kvp.Key, kvp.Value);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SerializableDictionary(bool writeFullTypeName)
        {
            WriteFullTypeName = writeFullTypeName;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SerializableDictionary(string itemName, string keyName)
            : this(itemName, keyName, false)
        {

        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SerializableDictionary(string itemName, string keyName, bool writeFullTypeName)
        {
            ItemName = itemName;
            KeyName = keyName;
            WriteFullTypeName = writeFullTypeName;
        }

        #region IXmlSerializable Members

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            // An empty wrapper such as <Root/> has no items, so the reader only steps past it.
            if (!reader.IsEmptyElement)
            {
                reader.ReadStartElement();
                // Reading stops at the first child not named ItemName, and ReadEndElement then
                // expects the wrapper's end tag.
                while (reader.IsStartElement(ItemName))
                {
                    var key = reader.GetAttribute(KeyName);
                    var typeName = reader.GetAttribute("type", "http://www.w3.org/2001/XMLSchema-instance");

                    // A missing type attribute is treated as "String" and then expanded like any
                    // other short name.
                    if (string.IsNullOrEmpty(typeName))
                        typeName = "String";

                    // A name without a dot is short and gets TValue's namespace and assembly. For
                    // example, "Foo" with TValue in namespace N of assembly A becomes "N.Foo, A".
                    if (!typeName.Contains("."))
                    {
                        typeName = $"{typeof(TValue).Namespace}.{typeName}, {typeof(TValue).Assembly.GetName().Name}";
                    }

                    // IsEmptyElement must be read before ReadStartElement, because
                    // ReadStartElement moves past the start tag. For an empty item it consumes the
                    // whole element, so no ReadEndElement follows, and the value stays null.
                    bool empty = reader.IsEmptyElement;
                    object item = null;
                    reader.ReadStartElement();
                    if (!empty)
                    {
                        Type type = null;
                        if (TypeResolver != null) type = TypeResolver.ResolveType(typeName);
                        if (type == null) type = Type.GetType(typeName, true);

                        // Unwrapping Nullable lets an int? dictionary accept items whose type
                        // resolves to Int32.
                        var valueType = Nullable.GetUnderlyingType(typeof(TValue)) ?? typeof(TValue);
                        // The resolved type is checked against TValue before any deserialization,
                        // so an incompatible type name fails here instead of at the cast.
                        if (!valueType.IsAssignableFrom(type))
                            throw new InvalidOperationException($"Type '{type.FullName}' is not compatible with dictionary value type '{typeof(TValue).FullName}'.");

                        item = XmlUtils.GetSerializer(type).Deserialize(reader);
                        reader.ReadEndElement();
                    }
                    // Keys are converted with the invariant culture on both read and write, so a
                    // double key 1.5 round-trips as "1.5" whatever the current culture.
                    Add((TKey)Convert.ChangeType(key, typeof(TKey), CultureInfo.InvariantCulture), (TValue)item);
                }
                reader.ReadEndElement();
            }
            else
                reader.Read();
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            // Only item elements are written here. The surrounding element belongs to the caller
            // that invoked WriteXml.
            foreach (KeyValuePair<TKey, TValue> kvp in this)
            {
                writer.WriteStartElement(ItemName);
                writer.WriteAttributeString(KeyName, (string)Convert.ChangeType(kvp.Key, typeof(string), CultureInfo.InvariantCulture));
                // A null value writes an empty item with no type attribute, and ReadXml turns it
                // back into null.
                if (kvp.Value != null)
                {
                    var itemType = kvp.Value.GetType();
                    string typeName = itemType.Name;
                    // The short name is enough only for a non-generic, non-nested type in TValue's
                    // own namespace and assembly. These are exactly the cases where ReadXml's
                    // prefixing reconstructs it.
                    bool shortNameResolves = !itemType.IsGenericType && !itemType.IsNested
                        && itemType.Namespace == typeof(TValue).Namespace && itemType.Assembly == typeof(TValue).Assembly;

                    // System types whose short name reloads correctly keep it even when full names are requested.
                    if ((WriteFullTypeName && !itemType.FullName.StartsWith("System.")) || !shortNameResolves)
                        typeName = $"{itemType.FullName}, {itemType.Assembly.GetName().Name}";

                    // The actual runtime type is written, so a derived value is read back as that
                    // derived type.
                    writer.WriteAttributeString("type", "http://www.w3.org/2001/XMLSchema-instance", typeName);
                    XmlUtils.GetSerializer(itemType).Serialize(writer, kvp.Value);
                }
                writer.WriteEndElement();
            }
        }

        #endregion
    }
}
