/*
 * Base for condition items: an attribute with an expression, a compare operator, a logical
 * connective, parenthesis flags and an optional aggregate. ToString writes the aggregate prefix,
 * the attribute text and any function. LogicalString gives the connective text that subclasses put
 * in front. Two conditions count as equal when their hash codes, built from Expression, Dimension
 * and Attribute, match, so operators and parentheses play no part.
 */
using System;

using WelraTro.Toolkit;

namespace WelraTro.Reporting.Rql
{
	[System.Xml.Serialization.XmlInclude(typeof(RqlCondition))]
	public abstract class RqlConditionBase : RqlAttribute, IRqlAggregatable, IRqlCondition
	{
		public abstract RqlCondition Clone();

		public RqlAggregation Aggregate { get; set; }

		/// <summary>
		/// Condition item logical operator
		/// </summary>
		[System.Xml.Serialization.XmlAttribute]
		public RqlLogicalOperator LogicalOperator { get; set; }

		/// <summary>
		/// Condition item compare operator
		/// </summary>
		[System.Xml.Serialization.XmlAttribute]
		public RqlOperator Operator { get; set; }

		[System.Xml.Serialization.XmlAttribute]
		public RqlParenthesis Parenthesis { get; set; }

		protected RqlConditionBase()
		{ }

		/// <summary>
		/// Passes a null dimension, so only the attribute is set.
		/// </summary>
		protected RqlConditionBase(string attr, string expr)
			: this(null, attr, expr)
		{ }

		protected RqlConditionBase(string dim, string attr, string expr)
			: base(dim, attr)
		{
			Expression = expr;
		}

		public string Expression { get; set; }

		/// <summary>
		/// RqlHelper.Validate reads HasBody to decide which items need a connective.
		/// </summary>
		public virtual bool HasBody => HasAttribute;

		public override int GetHashCode()
		{
			return Hash.GetCode(Expression, Dimension, Attribute);
		}

		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			return GetHashCode() == obj.GetHashCode();
		}

		public override System.Text.StringBuilder ToString(System.Text.StringBuilder buf)
		{
			if (Aggregate != RqlAggregation.None)
			{
				// With Aggregate set to Max the text starts with "MAX.".
				buf.Append(Aggregate.ToString().ToUpper() + ".");
			}
			base.ToString(buf);
			return AppendFunction(buf);
		}

		protected string LogicalString
		{
			get
			{
				string logic = string.Empty;
				if (LogicalOperator != RqlLogicalOperator.None)
				{
					// And wins when And and Or are both set; Not is added after, so And|Not gives
					// "AND NOT ".
					if (LogicalOperator.HasFlag(RqlLogicalOperator.And))
					{
						logic = "AND ";
					}
					else if (LogicalOperator.HasFlag(RqlLogicalOperator.Or))
					{
						logic = "OR ";
					}
					if (LogicalOperator.HasFlag(RqlLogicalOperator.Not))
					{
						logic += "NOT ";
					}
				}
				return logic;
			}
		}
	}
}
