/*
 * Two ways to look up an expression by its set name and expression name: a delegate and an
 * interface.
 */
using Autofac;

namespace WelraTro.Reporting
{
	public delegate Expression ExpressionResolver(string setName, string expressionName);


	public interface IExpressionResolver
	{
		Expression GetExpression(string setName, string expressionName);

	}
}
