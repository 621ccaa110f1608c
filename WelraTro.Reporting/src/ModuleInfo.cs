/*
 * Attribute metadata with display, lookup and type settings. The getter methods resolve fallbacks:
 * lookup targets fall back to the dimension or attribute name, and the display name falls back to
 * Name. The DefaultValue attributes tell serializers which values they may leave out.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;
using WelraTro.Reporting.Rql;
using WelraTro.Toolkit;

namespace WelraTro.Reporting
{
	/// <summary>
	/// Item that stores information about attributes
	/// </summary>
	public class ModuleInfo : AttributeInfo
	{
		public const string DataFormat = "ModuleInfo";

		[DefaultValue("")]
		public string DisplayName { get; set; } = string.Empty;

		[DefaultValue("")]
		public string DisplayFormula { get; set; } = string.Empty;

		[DefaultValue(ModuleInfoType.Attribute)]
		public ModuleInfoType Type { get; set; } = ModuleInfoType.Attribute;

		[DefaultValue(ModuleAttributeType.Group)]
		public ModuleAttributeType AttributeType { get; set; } = ModuleAttributeType.Group;

		[DefaultValue(ModuleAttributeDataType.Text)]
		public ModuleAttributeDataType DataType { get; set; }

		[DefaultValue(DefaultableBoolean.Default)]
		public DefaultableBoolean AutoCreateParameter { get; set; } = DefaultableBoolean.Default;

		[DefaultValue(null)]
		public string LookupDimension { get; set; }

		[DefaultValue(null)]
		public string LookupAttribute { get; set; }

		[JsonIgnore]
		public bool IsMeasure => AttributeType == ModuleAttributeType.Measure;

		public string GetLookupDimension()
		{
			// Tries LookupDimension, then DimensionName, then Name. With no lookup dimension and
			// DimensionName "Customer", the result is "Customer".
			return string.IsNullOrEmpty(LookupDimension) ? (string.IsNullOrEmpty(DimensionName) ? Name : DimensionName) : LookupDimension;
		}

		public string GetLookupAttribute()
		{
			return !string.IsNullOrEmpty(LookupAttribute) ? LookupAttribute : Name;
		}

		public string GetLookupAttributeContext()
		{
			// Foreign-key attributes and Dimension entries return null; all others return the
			// lookup attribute, which falls back to Name.
			return AttributeType == ModuleAttributeType.ForeignKey || Type == ModuleInfoType.Dimension ? null : GetLookupAttribute();
		}

		public string GetDisplayName()
		{
			return string.IsNullOrEmpty(DisplayName) ? Name : DisplayName;
		}

		/// <summary>
		/// Any data type other than Number or DateTime maps to string, matching the column types
		/// that LookupResult produces for those cases.
		/// </summary>
		public Type GetDataType()
		{
			switch (DataType)
			{
				case ModuleAttributeDataType.Number:
					return typeof (decimal);
				case ModuleAttributeDataType.DateTime:
					return typeof (DateTime);
				default:
					return typeof (string);
			}
		}
	}
}
