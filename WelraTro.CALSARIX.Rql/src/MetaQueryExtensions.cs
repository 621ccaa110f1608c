/*
 * Parses RQL text into a query tree that replaces the query's existing tree, and turns a query
 * back into RQL by running an RqlVisitor over its root node.
 */
using WelraTro.CALSARIX.Rql.Parser;
using WelraTro.CALSARIX.Rql.RqlGenerator;
using WelraTro.CALSARIX.Shared;
using WelraTro.CALSARIX.Shared.Tree;

namespace WelraTro.CALSARIX.Rql
{
    public static class MetaQueryExtensions
    {
        public static void FromRql(this MetaQuery query, string rql)
        {
            var rqlParser = new RqlParser();
            var queryTree = rqlParser.GetQueryTree(rql, null, null);

            query.Query = queryTree;

            // Logs RQL regenerated from the new tree rather than the input string.
            WelraTro.Toolkit.Logger.Rql.LogVerbose(query.ToRql());
        }

        public static string ToRql(this MetaQuery query)
        {
            // The cast throws unless the tree's root is a QueryNode.
            return ((QueryNode)query.Query.Root).ToRql();
        }

        /// <summary>
        /// Converts the specified query node to RQL.
        /// </summary>
        public static string ToRql(this QueryNode queryNode)
        {
            RqlVisitor visitor = new RqlVisitor();
            return visitor.GetRql(queryNode);
        }
    }
}
