/*
 * Describes where a parameter takes its values from, as three XML attributes: a name, an attribute
 * and a filter. The copy constructor copies all three, while the single-argument one leaves Name
 * and Filter null.
 */
using System.Xml.Serialization;

namespace WelraTro.Reporting.Report.Definition
{
	public class ParameterSource
	{
		[XmlAttribute]
		public string Name { get; set; }

		[XmlAttribute]
		public string Attribute { get; set; }

		[XmlAttribute]
		public string Filter { get; set; }

		public ParameterSource()
		{
		}

		public ParameterSource(ParameterSource source)
			: this(source.Name, source.Attribute, source.Filter)
		{
		}

		public ParameterSource( string attribute )
		{
			Attribute = attribute;
		}

		public ParameterSource( string name, string attribute, string filter )
		{
			Name = name;
			Attribute = attribute;
			Filter = filter;
		}
	}
}
