using System;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Linq;

namespace WelraTro.Reporting.Rql
{
	/// <summary>
	/// Defines all available logical aggregations.
	/// To return the DisplayName of the Aggregation enumeration, call the Caption 
	/// method of the EnumResolver class.
	/// </summary>
	public enum RqlAggregation
	{
		None = 0,
		Group,
		Sum,
		Min,
		Max,
		Average,
		Count,
		Kpi,
		Expression,
		CountDistinct,
		/// <summary>
		/// Kept out of display terms; its value is far from the rest so new aggregations can be
		/// appended without clashing.
		/// </summary>
		[DisplayTermIgnore]
		Ignore = System.UInt16.MaxValue
	}

}
