/*
 * A condition that always fails: it renders its connector followed by "2=0", ignoring attribute,
 * operator, value and brackets, and reports a body. Clone copies only the connector and bracket
 * flags.
 */
using System.Linq;
using System.Text;

namespace WelraTro.Reporting.Rql
{
	public class RqlFalseCondition : RqlCondition 
	{
		public override System.Text.StringBuilder ToString(System.Text.StringBuilder buf)
		{
			buf.Append(LogicalString);
			return buf.Append("2=0");
		}

		public override bool HasBody
		{
			get
			{
				return true;
			}
		}

		public override object Accept(IRqlStatementVisitor visitor)
		{
			return visitor.VisitRqlFalseCondition(this);
		}

		public override RqlCondition Clone()
		{
			return new RqlFalseCondition { LogicalOperator = LogicalOperator, Parenthesis = Parenthesis };
		}
	}
}
