/*
 * Renders one filter condition as text into the caller's buffer. The output is the connector from
 * LogicalString, an optional opening bracket, an optional NOT, the attribute text from the base
 * class, the operator keyword, the value and a trailing space, then an optional closing bracket.
 * The XmlInclude attribute lets XML serialization carry the always-true and always-false
 * subclasses, which override this rendering. Clone builds its copy through the copy constructor.
 */
using System;


using WelraTro.Toolkit;

namespace WelraTro.Reporting.Rql
{
	[System.Xml.Serialization.XmlInclude(typeof(RqlFalseCondition)), System.Xml.Serialization.XmlInclude(typeof(RqlTrueCondition))]
	public class RqlCondition : RqlConditionBase
	{
		public const string AllSelection = "*";
		public const string DefaultSelection = AllSelection + ",NULL";

		[System.Xml.Serialization.XmlAttribute]
		public string ExpressionSet { get; set; }

		[System.Xml.Serialization.XmlAttribute]
		public string ExpressionName { get; set; }

		public RqlCondition()
		{
			// A bare condition compares for equality and joins with AND.
			Operator = RqlOperator.Equal;
			LogicalOperator = RqlLogicalOperator.And;
		}

		/// <summary>
		/// A parenthesis-only item: with Operator None, only the bracket is written.
		/// </summary>
		public RqlCondition(RqlParenthesis p)
		{
			LogicalOperator = RqlLogicalOperator.None;
			Operator = RqlOperator.None;
			Parenthesis = p;
		}

		public RqlCondition(string dim, string attr, RqlOperator op, string expr)
			: base(dim, attr, expr)
		{
			LogicalOperator = RqlLogicalOperator.And;
			Operator = op;
		}

		/// <summary>
		/// Aggregation comes from the argument, not from the source condition, and ExpressionSet
		/// and ExpressionName are not copied here.
		/// </summary>
		public RqlCondition(IRqlCondition condition, RqlAggregation aggregation)
			: base(condition.Dimension, condition.Attribute, condition.Expression)
		{
			LogicalOperator = condition.LogicalOperator;
			Operator = condition.Operator;
			Parenthesis = condition.Parenthesis;
			Aggregate = aggregation;
		}

		public override System.Text.StringBuilder ToString(System.Text.StringBuilder buf)
		{
			buf.Append(LogicalString);
			// Parenthesis is tested as flags, so one item holding both Left and Right wraps its
			// own test as "( ... )".
			if (Parenthesis.HasFlag(RqlParenthesis.Left))
			{
				buf.Append("( ");
			}
			if (Operator != RqlOperator.None)
			{
				// NOT goes before the attribute, so NotContains renders as "NOT <attribute>
				// CONTAINS value".
				if (Operator == RqlOperator.NotContains || Operator == RqlOperator.NotBeginsWith)
				{
					buf.Append("NOT ");
				}
				base.ToString(buf);
				switch (Operator)
				{
					case RqlOperator.Equal:
						buf.Append(" = ");
						break;
					case RqlOperator.In:
						// The bracket opened here is closed after the value list below.
						buf.Append(" IN (");
						break;
					case RqlOperator.NotEqual:
						buf.Append(" <> ");
						break;
					case RqlOperator.LessThan:
						buf.Append(" < ");
						break;
					case RqlOperator.GreaterThan:
						buf.Append(" > ");
						break;
					case RqlOperator.LessThanOrEqual:
						buf.Append(" <= ");
						break;
					case RqlOperator.GreaterThanOrEqual:
						buf.Append(" >= ");
						break;
					case RqlOperator.BeginsWith:
					case RqlOperator.NotBeginsWith:
						buf.Append(" BEGINS WITH ");
						break;
					case RqlOperator.EndsWith:
						buf.Append(" ENDS WITH ");
						break;
					case RqlOperator.Contains:
					case RqlOperator.NotContains:
						buf.Append(" CONTAINS ");
						break;
					case RqlOperator.Like:
						buf.Append(" LIKE ");
						break;
				}
				// An empty IN list becomes "*,NULL", which selects everything including nulls.
				// Every other operator throws when it has no value, and the message includes the
				// text built so far.
				if (Operator == RqlOperator.In)
				{
					buf.Append(string.IsNullOrEmpty(Expression) ? DefaultSelection : Expression).Append(")");
				}
				else
				{
					if (string.IsNullOrEmpty(Expression))
					{
						// Text already appended stays in the caller's buffer when this throws.
						throw new RqlStatementException("Filter value missing" + System.Environment.NewLine + buf);
					}
					buf.Append(Expression);
				}
				buf.Append(" ");
			}
			if (Parenthesis.HasFlag(RqlParenthesis.Right))
			{
				buf.Append(")");
			}
			return buf;
		}

		public override int GetHashCode()
		{
			// Parenthesis, ExpressionSet and ExpressionName take no part in the hash.
			return Hash.GetCode(base.GetHashCode(), Operator, LogicalOperator);
		}

		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			// Equality is decided by hash alone, so conditions that differ only in Parenthesis
			// compare equal.
			return GetHashCode() == obj.GetHashCode();
		}

		public override object Accept(IRqlStatementVisitor visitor)
		{
			return visitor.VisitRqlCondition(this);
		}

		public override RqlCondition Clone()
		{
			// ExpressionSet and ExpressionName are set here because the copy constructor skips
			// them.
			return new RqlCondition(this, Aggregate) { ExpressionSet = ExpressionSet, ExpressionName = ExpressionName };
		}
	} // RqlCondition
}
