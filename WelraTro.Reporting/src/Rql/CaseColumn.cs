/*
 * Renders CASE expressions as RQL column text. CaseColumn writes one WHEN over a condition list
 * with two fixed result expressions; MultiCaseColumn writes one WHEN per CaseStatement and an
 * optional ELSE. Both write the alias first, put GROUP before the opening parenthesis when
 * rendered in aggregated mode, and hand the condition text to RqlConditionList.ToString. That call
 * runs RqlHelper.Validate first, so rendering can rewrite the logical operators and parenthesis
 * flags of the conditions in place.
 */
using System.Collections.Generic;

using System.Text;

namespace WelraTro.Reporting.Rql
{
	/// <remarks>
	/// <example>
	/// CASE WHEN condition1 ::= true THEN 1 ELSE 0 END col
	/// </example>
	/// </remarks>
	public class CaseColumn : RqlColumnBase, IRqlAggregatable
	{
		/// <summary>
		/// The conditions are copied into a new list, so later changes to the caller's sequence
		/// don't reach this column; a null sequence makes AddRange throw.
		/// </summary>
		public CaseColumn(string alias, IEnumerable<RqlConditionBase> conditions, RqlAggregation aggregate = RqlAggregation.None, string leftExpression = "1", string rightExpression = "0")
		{
			LeftExpression = leftExpression;
			RightExpression = rightExpression;
			Alias = alias;
			Conditions = new RqlConditionList();
			Conditions.AddRange(conditions);
			Aggregate = aggregate;
		}

		public RqlAggregation Aggregate { get; set; }

		/// <summary>
		/// Condition items list
		/// </summary>
		public RqlConditionList Conditions { get; set; }

		/// <example>CASE WHEN... 1 ELSE 0 END</example>
		public string LeftExpression { get; set; }
		/// <example>CASE WHEN... 1 ELSE 0 END</example>
		public string RightExpression { get; set; }

		public override string ToString()
		{
			var buf = new StringBuilder();
			return ToString(buf, false).ToString();
		}

		public override System.Text.StringBuilder ToString(System.Text.StringBuilder buf, bool aggregated)
		{
			AppendAlias(buf);
			if (aggregated)
			{
				// Only the aggregated flag decides the GROUP prefix; the Aggregate property is not
				// read while rendering.
				buf.Append("GROUP");
			}
			buf.Append("(CASE WHEN (");
			Conditions.ToString(buf);
			// Both expressions go in verbatim; with the defaults the result is "(CASE WHEN (...)
			// THEN 1 ELSE 0 END)".
			buf.Append(") THEN " + LeftExpression + " ELSE " + RightExpression + " END)");
			return buf;
		}

		public override object Accept(IRqlStatementVisitor visitor)
		{
			return visitor.VisitCaseColumn(this);
		}

		public override bool Equals(object obj)
		{
			return obj is CaseColumn && Equals((CaseColumn)obj);
		}

		protected bool Equals(CaseColumn other)
		{
			// Equality compares base state, Aggregate and the condition list; LeftExpression and
			// RightExpression take no part, matching GetHashCode.
			return base.Equals(other) && Aggregate == other.Aggregate && Equals(Conditions, other.Conditions);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				int hashCode = base.GetHashCode();
				// The multiply-by-397-and-xor pattern combines the parts; unchecked lets the
				// multiplication wrap on overflow.
				hashCode = (hashCode*397) ^ (int) Aggregate;
				hashCode = (hashCode*397) ^ (Conditions != null ? Conditions.GetHashCode() : 0);
				return hashCode;
			}
		}
	}

	/// <remarks>
	/// <example>
	/// CASE WHEN condition1 ::= true THEN 1 ELSE 0 END col
	/// </example>
	/// </remarks>
	public class MultiCaseColumn : RqlColumnBase, IRqlAggregatable
	{
		public MultiCaseColumn(string alias, IEnumerable<CaseStatement> statements, RqlAggregation aggregate = RqlAggregation.None, string elseExpression = null)
		{
			Alias = alias;
			Statements = new List<CaseStatement>();
			Statements.AddRange(statements);
			Aggregate = aggregate;
			ElseExpression = elseExpression;
		}

		public RqlAggregation Aggregate { get; set; }

		/// <summary>
		/// Get-only, filled once in the constructor; callers can still add or remove statements on
		/// the list itself.
		/// </summary>
		public List<CaseStatement> Statements { get; }

		public string ElseExpression { get; set; }

		public class CaseStatement
		{
			public CaseStatement(string expression, IEnumerable<RqlConditionBase> conditions)
			{
				Expression = expression;
				Conditions = new RqlConditionList();
				Conditions.AddRange(conditions);
			}

			public RqlConditionList Conditions { get; set; }

			public string Expression { get; set; }
		}

		public override string ToString()
		{
			var buf = new StringBuilder();
			return ToString(buf, false).ToString();
		}

		public override StringBuilder ToString(StringBuilder buf, bool aggregated)
		{
			AppendAlias(buf);
			if (aggregated)
			{
				buf.Append("GROUP");
			}
			buf.Append("(CASE ");
			foreach (var statement in Statements)
			{
				buf.Append("WHEN (");
				statement.Conditions.ToString(buf);
				// AppendLine puts each WHEN branch on its own line.
				buf.AppendLine(") THEN " + statement.Expression + " ");
			}
			// A null or whitespace ELSE expression leaves the CASE with no ELSE branch at all.
			if (!string.IsNullOrWhiteSpace(ElseExpression))
			{
				buf.AppendLine("ELSE " + ElseExpression + " ");
			}
			buf.Append("END)");
			return buf;
		}

		public override object Accept(IRqlStatementVisitor visitor)
		{
			return visitor.VisitMultiCaseColumn(this);
		}
	}
}
