/*
 * Models a named report parameter value built on NameValueItem, with Loop, Hidden and Description
 * written as XML attributes. The class attributes list the value types that the XML and
 * data-contract serializers may find in Value. DisplayValue prefers a text that was set explicitly
 * and otherwise derives one from Value. UsesPeriodCalc checks a string value for a
 * period-calculation marker.
 */
using WelraTro.Toolkit;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace WelraTro.Reporting
{
	[XmlInclude(typeof(WelraTro.Reporting.Period.PeriodInterval))]
	[XmlInclude(typeof(WelraTro.Reporting.Period.PeriodUnit))]
	[XmlInclude(typeof(WelraTro.Toolkit.NameValueLevelItem[]))]
	[XmlInclude(typeof(TreeNodeValue))]
	[XmlInclude(typeof(object[]))]
	[XmlInclude(typeof(string[]))]
	[XmlInclude(typeof(int[]))]
	[KnownType(typeof(WelraTro.Reporting.Period.PeriodInterval))]
	[KnownType(typeof(WelraTro.Reporting.Period.PeriodUnit))]
	[KnownType(typeof(WelraTro.Toolkit.NameValueLevelItem[]))]
	[KnownType(typeof(TreeNodeValue))]
	[KnownType(typeof(object[]))]
	[KnownType(typeof(string[]))]
	[KnownType(typeof(int[]))]
	public class ParameterValue : WelraTro.Toolkit.NameValueItem
	{
		public ParameterValue()
		{
		}
		public ParameterValue(string name, object value)
			: base(name, value)
		{
		}
		string _displayValue = null;

		[XmlAttribute, DefaultValue(false)]
		public bool Loop { get; set; }

		[XmlAttribute, DefaultValue(false)]
		public bool Hidden { get; set; }

		[XmlAttribute]
		public string Description { get; set; }

		public string DisplayValue
		{
			get
			{
				// Any assigned display text wins over the derived one, even an empty string.
				if (_displayValue != null)
					return _displayValue;

				// For a sequence of name-value items only the first item's value shows, so an
				// array whose first value is "North" displays "North". An empty sequence gives an
				// empty string, because String.Empty + null is empty.
				var items = Value as IEnumerable<NameValueItem>;
				if (items != null)
					return String.Empty + items.FirstOrDefault()?.Value;

				var treeValue = Value as TreeNodeValue;
				if (treeValue != null)
					return String.Empty + treeValue.Value;

				return String.Empty + Value?.ToString();
			}
			set
			{
				_displayValue = value;
			}
		}

		public bool UsesPeriodCalc()
		{
			return UsesPeriodCalc(Value as string);
		}

		/// <summary>
		/// Returns false for null or for any string without the marker, and true for text such as
		/// "x {PeriodCalc.End_Date}".
		/// </summary>
		public static bool UsesPeriodCalc(string formula)
		{
			//"{PeriodCalc.Start_Date}"
			return (formula != null && formula.Contains("{PeriodCalc."));
		}
	}
}
