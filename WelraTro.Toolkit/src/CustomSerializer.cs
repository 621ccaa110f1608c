/*
 * Wraps a T so XmlSerializer keeps its runtime type. WriteXml stores the concrete type's short
 * name in an xsi:type attribute and nests the value's own XML. ReadXml rebuilds the type from that
 * name plus T's namespace and assembly, then deserializes the inner element. Implicit conversions
 * let T and the wrapper be used interchangeably.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace WelraTro.Toolkit
{
    public class CustomSerializer<T> : IXmlSerializable
    {
        public CustomSerializer()
        {
        }
        public CustomSerializer(T item)
        {
            Item = item;
        }

        public T Item { get; set; }

        public static implicit operator CustomSerializer<T>(T item)
        {
            if (object.ReferenceEquals(item, null))
                return null;

            return new CustomSerializer<T>(item);
        }

        public static implicit operator T(CustomSerializer<T> ser)
        {
            return ser.Item;
        }

        #region IXmlSerializable Members

        XmlSchema IXmlSerializable.GetSchema()
        {
            throw new NotImplementedException();
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            // Only the short name is stored, so the concrete type must sit in T's namespace and
            // assembly. For example, T in namespace N with attribute Circle resolves "N.Circle,
            // Asm".
            Type type = Type.GetType(
                string.Format("{0}.{1}, {2}",
                typeof(T).Namespace,
                reader.GetAttribute("type", "http://www.w3.org/2001/XMLSchema-instance"),
                typeof(T).Assembly.GetName().Name));

            XmlSerializer xs = new XmlSerializer(type);

            reader.ReadStartElement();
            Item = (T)xs.Deserialize(reader);
            reader.ReadEndElement();
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            Type type = Item.GetType();

            writer.WriteAttributeString("type", "http://www.w3.org/2001/XMLSchema-instance", type.Name);

            XmlSerializer xs = new XmlSerializer(type);

            xs.Serialize(writer, Item);
        }

        #endregion
    }
}
