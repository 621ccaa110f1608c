/*
 * A comma-separated column list with no keyword; each column is rendered through its own ToString
 * with the aggregated flag. The XmlInclude attributes let the XML serializer read and write the
 * three column subtypes.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

namespace WelraTro.Reporting.Rql
{
	[XmlInclude(typeof(KpiColumn))]
	[XmlInclude(typeof(RqlColumn))]
	[XmlInclude(typeof(TreeColumn))]
	public class RqlColumnList : OptionalList<RqlColumnBase>
	{
		public RqlColumnList() : base(string.Empty, ",")
		{ }

		internal bool Contains(string alias)
		{
			// Aliases are matched case-insensitively, so "Total" and "TOTAL" count as the same.
			return this.Any(col => string.Equals(col.Alias, alias, System.StringComparison.InvariantCultureIgnoreCase));
		}

		public System.Text.StringBuilder ToString(System.Text.StringBuilder buf, bool aggregated)
		{
			return ToString(buf, (sameBuf, itemIndex) => this[itemIndex].ToString(sameBuf, aggregated));
		}

		public override object Accept(IRqlStatementVisitor visitor)
		{
			return visitor.VisitRqlColumnList(this);
		}
	}
}
