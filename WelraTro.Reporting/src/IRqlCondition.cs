using System;
using WelraTro.Framework.Meta;
using WelraTro.Reporting.Rql;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Linq;
using WelraTro.Toolkit.StringTemplate;

namespace WelraTro.Reporting
{
	/// <summary>
	/// Provides an Rql condition as a string.
	/// </summary>
	public interface IRqlCondition
	{
		#region Properties

		/// <summary>
		/// Represents the logical grouping of values and fields.
		/// </summary>
		string Dimension { get; set; }

		/// <summary>
		/// Represents the value or field to test against.
		/// </summary>
		string Attribute { get; set; }

		/// <summary>
		/// Represents the expression that the Attribute is compared with.
		/// </summary>
		string Expression { get; set; }

		/// <summary>
		/// Represents the logical operator placed before the condition expression.
		/// </summary>
		RqlLogicalOperator LogicalOperator { get; set; }

		/// <summary>
		/// Represents the operator between Attribute and Expression.
		/// </summary>
		/// <remarks>
		/// See RqlComparisonOperator enumerator for valid values.
		/// </remarks>
		RqlOperator Operator { get; set; }

		/// <summary>
		/// Parentheses around the condition.
		/// </summary>
		RqlParenthesis Parenthesis { get; set; }

		/// <summary>
		/// Whether the condition has content to render.
		/// </summary>
		bool HasBody { get; }

		#endregion

	}
}
