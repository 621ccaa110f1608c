/*
 * A string replacer for expressions that can also return the expression set nodes found under a
 * tree path.
 */
using WelraTro.Customers;
using WelraTro.Events;
using WelraTro.Framework.Meta;
using WelraTro.Reporting.Expressions;
using WelraTro.Tenants;

namespace WelraTro.Reporting
{
	public interface IExpressionReplacer : Toolkit.IStringReplacer
	{
		#region Methods

		ExpressionSetNodeCollection GetNodes(string treePath);

		#endregion
	}
}
