/*
 * Attribute info extended with RQL condition details (logical operator, comparison operator,
 * parentheses, condition text, aggregation and a hidden flag), each serialised as an XML
 * attribute. It implements IRqlCondition explicitly by mapping Dimension, Attribute and Expression
 * onto DimensionName, Name and Condition.
 */
using WelraTro.Reporting.Rql;
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace WelraTro.Reporting;

public class ExpressionInfo : AttributeInfo, IRqlCondition
{
	public ExpressionInfo()
	{
	}

	public ExpressionInfo(AttributeInfo info)
		: base(info)
	{
	}

	/// <summary>
	/// After the base copies the attribute fields, all seven properties this class adds are copied;
	/// Clone relies on this.
	/// </summary>
	public ExpressionInfo(ExpressionInfo info)
		: base(info)
	{
		LogicalOperator = info.LogicalOperator;
		Operator = info.Operator;
		Parenthesis = info.Parenthesis;
		Condition = info.Condition;
		DisplayName = info.DisplayName;
		Aggregation = info.Aggregation;
		Hidden = info.Hidden;
	}

	[XmlAttribute]
	[DefaultValue(RqlLogicalOperator.None)]
	public RqlLogicalOperator LogicalOperator { get; set; }

	[XmlAttribute]
	public RqlOperator Operator { get; set; }

	[XmlAttribute]
	[DefaultValue(RqlParenthesis.None)]
	public RqlParenthesis Parenthesis { get; set; }

	[XmlAttribute]
	public string Condition { get; set; }

	[XmlAttribute]
	public string DisplayName { get; set; }

	[XmlAttribute]
	[DefaultValue(RqlAggregation.None)]
	public RqlAggregation Aggregation { get; set; }

	[XmlAttribute]
	[DefaultValue(false)]
	public bool Hidden { get; set; }

	string IRqlCondition.Dimension
	{
		get => DimensionName;
		set => DimensionName = value;
	}

	string IRqlCondition.Attribute
	{
		get => Name;
		set => Name = value;
	}

	string IRqlCondition.Expression
	{
		get => Condition;
		set => Condition = value;
	}

	/// <summary>
	/// A condition has a body only when both DimensionName and Name are non-empty.
	/// </summary>
	bool IRqlCondition.HasBody => !string.IsNullOrEmpty(DimensionName) && !string.IsNullOrEmpty(Name);

	public ExpressionInfo Clone()
	{
		return new ExpressionInfo(this);
	}

	public override string ToString()
	{
		// Builds one line: the upper-cased logical operator, "(" if the Left flag is set,
		// UniqueName, the upper-cased operator, the condition, and ")" if the Right flag is set.
		// With the None operator, the line starts with "NONE ".
		return $"{LogicalOperator.ToString().ToUpper()} {(Parenthesis.HasFlag(RqlParenthesis.Left) ? "(" : string.Empty)}{UniqueName} {Operator.ToString().ToUpper()} {Condition}{(Parenthesis.HasFlag(RqlParenthesis.Right) ? ")" : string.Empty)}";
	}
}
