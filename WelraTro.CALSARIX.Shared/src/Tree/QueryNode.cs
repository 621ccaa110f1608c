/*
 * Abstract root of the query tree. Every node dispatches to its matching visitor method through
 * Accept. Clone deep-copies a node graph with NClone. DebuggerDisplay renders a node as compact
 * RQL text for the debugger attributes on subclasses. GetConstant builds a predicate that always
 * compares true or always compares false.
 */
using System;
using System.Text.RegularExpressions;
using NClone;
using WelraTro.CALSARIX.Rql.RqlGenerator;

namespace WelraTro.CALSARIX.Shared.Tree
{
    public abstract class QueryNode
    {
        public abstract QueryNode Accept(IQueryVisitor visitor);

        /// <summary>
        /// A static lock, so clones of all nodes in the process run one at a time.
        /// </summary>
        private static readonly object CloneLock = new object();
        public QueryNode Clone()
        {
            lock (CloneLock)
            {
                // Copies the whole graph reachable from this node, not just the node itself.
                return NClone.Clone.ObjectGraph<QueryNode>(this);
            }
            
        }

        /// <summary>
        /// Matches runs of two or more whitespace characters.
        /// </summary>
        private static readonly Regex Rgx = new Regex(@"\s\s+");
        public string DebuggerDisplay()
        {
            var visitor = new RqlVisitor();
            // Newlines become single spaces first. Any remaining run of two or more whitespace
            // characters is then removed completely rather than collapsed, so "a  b" shows as
            // "ab".
            string result = visitor.GetRql(this).Replace(Environment.NewLine, " ");
            // The type name loses "QueryNode", so QueryNodeCompareExpression shows as
            // "CompareExpression: ...".
            return $"{GetType().Name.Replace("QueryNode","")}: {Rgx.Replace(result, "")}";
        }

        public static QueryNode GetConstant(bool value)
        {
            // Builds a comparison instead of a boolean literal: true gives 2 = 2 and false gives 0
            // = 2.
            return new QueryNodeCompareExpression(new QueryNodeIntegerConstant(value ? 2 : 0), new QueryNodeIntegerConstant(2), "=");
        }
    }
}
