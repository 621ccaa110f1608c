/*
 * Renders a KPI column as "KPI(", the dotted KPI name split into bracketed parts, an optional sort
 * order, ")" and then any function.
 */
namespace WelraTro.Reporting.Rql
{
	public class KpiColumn : RqlSortable
	{
		public KpiColumn()
		{ }

		public KpiColumn(string kpiName) : base(kpiName)
		{ }

		public KpiColumn(string kpiName, string alias) : base(kpiName)
		{
			Alias = alias;
		}

		public override System.Text.StringBuilder ToString(System.Text.StringBuilder buf, bool aggregated)
		{
			var parts = Attribute.Split('.');
			AppendAlias(buf);
			buf.Append("KPI(");
			// For example, "Sales.Net" becomes "[Sales].[Net]".
			buf.Append("[" + string.Join("].[", parts) + "]");
			AppendSortOrder(buf);
			buf.Append(")");
			return AppendFunction(buf);
		}

		public override object Accept(IRqlStatementVisitor visitor)
		{
			return visitor.VisitKpiColumn(this);
		}
	}
}
