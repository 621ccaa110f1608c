/*
 * Abstract, memberless base for configuration nodes such as QueryNodeConsolidation.
 */
namespace WelraTro.CALSARIX.Shared.Tree
{
    public abstract class QueryNodeConfiguration : QueryNode
    {
    }
}
