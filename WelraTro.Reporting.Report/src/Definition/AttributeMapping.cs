/*
 * Base for the mappings that tie a named attribute to a value. The XmlInclude list lets
 * XmlSerializer write and read any of these subclasses through an AttributeMapping-typed member.
 * Subclasses supply Value, DisplayText and Clone. BaseDimension and BaseAttribute split Name on
 * each read.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
using WelraTro.Toolkit;


namespace WelraTro.Reporting.Report.Definition
{
	[DebuggerDisplay("{Value, nq}")]
	[XmlInclude(typeof(CellAttributeMapping))]
	[XmlInclude(typeof(FactorAttributeMapping))]
	[XmlInclude(typeof(MetaAttributeMapping))]
	[XmlInclude(typeof(ConstantAttributeMapping))]
	[XmlInclude(typeof(ParameterAttributeMapping))]
	[XmlInclude(typeof(NullAttributeMapping))]
	public abstract class AttributeMapping : INamedObject
	{
		protected AttributeMapping()
		{
			// Matches DefaultValue(true): XmlSerializer skips writing IsKey when it is true, so a
			// missing attribute on load must leave it true.
			IsKey = true;
		}

	    [XmlAttribute]
		public string Name { get; set; }

		public abstract string Value { get; set; }
		public virtual string ErrorText => null;

	    [XmlAttribute]
		[DefaultValue(true)]
		public bool IsKey { get; set; }
		public abstract string DisplayText { get; }
		public abstract AttributeMapping Clone();

		internal string BaseDimension
		{
			get
			{
				// A blank Name yields null without calling the parser; otherwise Name is parsed
				// again on every read.
				return string.IsNullOrWhiteSpace(Name)
					? null
					: WelraTro.Reporting.Rql.AttributeInfo.Parse(Name, false).DimensionName;
			}
		}
		internal string BaseAttribute
		{
			get
			{
				return string.IsNullOrWhiteSpace(Name)
					? null
					: WelraTro.Reporting.Rql.AttributeInfo.Parse(Name, false).Name;
			}
		}
	}
}
