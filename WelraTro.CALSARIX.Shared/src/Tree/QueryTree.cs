/*
 * Holds the script root of a parsed query and classifies its shape by testing the root's inner
 * expression against the known node base types.
 */
namespace WelraTro.CALSARIX.Shared.Tree
{
    public class QueryTree : IQueryTree
    {
        public QueryNodeScript Root { get; set; }

        public TreeType TreeType
        {
            get
            {
                // The checks run in order, so the first matching base type wins. A missing root or
                // a missing inner expression gives Empty.
                if (Root?.InnerExpression == null)
                    return TreeType.Empty;

                if (Root.InnerExpression is QueryNodeStatementList)
                    return TreeType.StatementList;

                if (Root.InnerExpression is QueryNodePredicateExpression)
                    return TreeType.LogicalExpression;

                if (Root.InnerExpression is QueryNodeAdditiveExpression)
                    return TreeType.ArithmeticExpression;

                return TreeType.Unknown;
            }
        }
    }
}
