/*
 * Plain data records for a KPI definition, a reference to an expression set by id and name, and a
 * holder for a list of KPI set descriptions; KpiNode converts to and from Kpi.
 */
using System;
using System.Diagnostics;

namespace WelraTro.Reporting
{
	[DebuggerDisplay("Name = {Name}")]
	public class Kpi
	{
		public string Name { get; set; }
		public string DisplayName { get; set; }
		public string Formula { get; set; }
		public KpiFormulaMode KpiFormulaMode { get; set; }
		public bool ContainsPeriodFunction { get; set; }
		public string DefaultFactset { get; set; }
		public ExpressionSetReference DefaultExpressionSet { get; set; }
		public string Measure { get; set; }
		public string Description { get; set; }
		public Guid KpiSetId { get; set; }

		public string GetDisplayName()
		{
			return !string.IsNullOrEmpty(DisplayName) ? DisplayName : Name;
		}

		/// <summary>
		/// Splits on '.' and pairs the first segment with the whole input, not with the remainder:
		/// "Sales.Revenue" gives ("Sales", "Sales.Revenue"), and a name with no dot gives null.
		/// </summary>
		static public Tuple<string,string> ParseName(string combinedName)
		{
			var segments = combinedName.Split('.');
			return segments.Length < 2 ? null : new Tuple<string, string>(segments[0], combinedName);
		}
	}

	public class ExpressionSetReference
	{
		public Guid Id { get; set; }
		public string Name { get; set; }

		public ExpressionSetReference Clone()
		{
			return new ExpressionSetReference
			{
				Id = Id,
				Name = Name
			};
		}
	}

	public class KpiSetSetup
	{
		public KpiSetInfoCollection KpiSets { get; set; }
	}
}
