/*
 * Renders a column whose value is free expression text: the alias, an aggregation keyword from
 * RqlColumn's table when aggregated, then the expression and sort suffix inside parentheses.
 * Equality and hashing extend RqlSortable's with Aggregate and Expression.
 */
namespace WelraTro.Reporting.Rql
{
	public class RqlExpressionColumn : RqlSortable, IRqlAggregatable
	{
		public RqlExpressionColumn(string alias, string expression, RqlAggregation aggregate = RqlAggregation.None)
		{
			Alias = alias;
			Expression = expression;
			Aggregate = aggregate;
		}

		public RqlAggregation Aggregate { get; set; }

		public string Expression { get; set; }

		public override string ToString()
		{
			var buf = new System.Text.StringBuilder();
			// The parameterless form renders without the aggregation keyword.
			return ToString(buf, false).ToString();
		}

		/// <summary>
		/// A null Expression is written as empty parentheses. When aggregated, None is written as
		/// MAX, using the same table as RqlColumn.
		/// </summary>
		public override System.Text.StringBuilder ToString(System.Text.StringBuilder buf, bool aggregated)
		{
			AppendAlias(buf);
			if (aggregated)
			{
				// Example: Expression "a+b" with Average and Descending gives "AVG(a+b, DESC)"
				// after the alias.
				buf.Append(RqlColumn.AggregationStrings[Aggregate]);
			}
			buf.Append("(");
			buf.Append(Expression ?? "");
			AppendSortOrder(buf);
			buf.Append(")");
			return buf;
		}

		public override object Accept(IRqlStatementVisitor visitor)
		{
			return visitor.VisitExpressionColumn(this);
		}

		public override bool Equals(object obj)
		{
			var other = obj as RqlExpressionColumn;
			return other != null && Equals(other);
		}

		protected bool Equals(RqlExpressionColumn other)
		{
			// A null Expression equals only another null Expression.
			return base.Equals(other) && Aggregate == other.Aggregate && Expression == other.Expression;
		}

		public override int GetHashCode()
		{
			unchecked
			{
				int hashCode = base.GetHashCode();
				hashCode = (hashCode*397) ^ (int) Aggregate;
				// Uses the same parts that Equals compares.
				hashCode = (hashCode*397) ^ (Expression != null ? Expression.GetHashCode() : 0);
				return hashCode;
			}
		}
	}
}
