using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace WelraTro.Toolkit.Xml
{
	/// <summary>
	/// Used for holding a substantial amount of XML without well-defined schema
	/// </summary>
	public class RawString : IXmlSerializable
	{
		#region Properties

		public string Value { get; set; }
		
		#endregion

		#region IXmlSerializable 

		XmlSchema IXmlSerializable.GetSchema()
		{
			return null;
		}

		/// <summary>
		/// Consumes the whole element, end tag included. It throws if the element has child
		/// elements.
		/// </summary>
		void IXmlSerializable.ReadXml(XmlReader reader)
		{
			Value = reader.ReadElementContentAsString();
		}

		/// <summary>
		/// The value is written as CDATA sections rather than as escaped text.
		/// </summary>
		void IXmlSerializable.WriteXml(XmlWriter writer)
		{
			string value = Value ?? string.Empty;
			int start = 0, end;
			while ((end = value.IndexOf("]]>", start, StringComparison.Ordinal)) >= 0)
			{
				writer.WriteCData(value.Substring(start, end + 2 - start));
				start = end + 2;
			}
			writer.WriteCData(value.Substring(start));
		}
		
		#endregion
	}
}
