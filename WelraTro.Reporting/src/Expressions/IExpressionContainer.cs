/*
 * Contract for an expression node in a tree: its grouped filters, how its children reference it,
 * its path token and its display caption.
 */
namespace WelraTro.Reporting.Expressions
{
	public interface IExpressionContainer
	{
		#region Methods

		ExpressionInfoGroupCollection FilterGroups { get; }

		bool IsFilter { get; }

		NodeReferenceType NodeType { get; }

		string NodePathToken { get; }
		string Caption { get;  }
		#endregion
	}
}
