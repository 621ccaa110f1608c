/*
 * Abstract, memberless base that derives directly from QueryNode rather than
 * QueryNodeAdditiveExpression.
 */
namespace WelraTro.CALSARIX.Shared.Tree
{
    public abstract class QueryNodeKpiAdditiveExpression : QueryNode
    {
    }
}
