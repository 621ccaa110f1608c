/*
 * Abstract, memberless base for value-producing nodes such as attributes and binary expressions.
 */
namespace WelraTro.CALSARIX.Shared.Tree
{
    public abstract class QueryNodeAdditiveExpression : QueryNode
    {
    }
}
