/*
 * A condition that writes a free-form expression after its connective. A null or whitespace
 * expression becomes "2=3", which is always false. HasBody is always true, so Validate treats it
 * as a real item. Clone copies only the logical operator and the expression.
 */
namespace WelraTro.Reporting.Rql
{
	public class RqlConditionRaw : RqlCondition
	{
		public RqlConditionRaw(RqlLogicalOperator logicalOperator, string expression)
		{
			LogicalOperator = logicalOperator;
			Expression = string.IsNullOrWhiteSpace(expression) ? "2=3" : expression;
		}

		public override System.Text.StringBuilder ToString(System.Text.StringBuilder buf)
		{
			buf.Append(LogicalString);
			buf.Append(Expression);
			return buf;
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
			return visitor.VisitRqlConditionRaw(this);
		}

		public override RqlCondition Clone()
		{
			return new RqlConditionRaw(LogicalOperator, Expression);
		}
	}
}
