/*
 * A condition that always holds: it renders its connector followed by "2=2", ignoring attribute,
 * operator, value and brackets, and reports a body. Clone keeps only connector and brackets.
 */
namespace WelraTro.Reporting.Rql
{
	public class RqlTrueCondition : RqlCondition 
	{
		public override System.Text.StringBuilder ToString(System.Text.StringBuilder buf)
		{
			buf.Append(LogicalString);
			return buf.Append("2=2");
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
			return visitor.VisitRqlTrueCondition(this);
		}

		public override RqlCondition Clone()
		{
			return new RqlTrueCondition { LogicalOperator = LogicalOperator, Parenthesis = Parenthesis };
		}
	}
}
