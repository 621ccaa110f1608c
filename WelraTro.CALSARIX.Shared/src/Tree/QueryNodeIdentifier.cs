/*
 * Leaf for a name identifier. DataType reports Identifier, Accept dispatches to VisitIdentifier,
 * and its Convert override changes how the leaf turns its text into a value.
 */
using System;
using System.Diagnostics;

namespace WelraTro.CALSARIX.Shared.Tree
{
    [DebuggerDisplay("{DebuggerDisplay()}")]
    public class QueryNodeIdentifier : QueryNodeLeaf
    {
        public QueryNodeIdentifier(string source)
            : base(source)
        {
        }

        public override LeafDataType DataType
        {
            get { return LeafDataType.Identifier; }
        }

        public override QueryNode Accept(IQueryVisitor visitor)
        {
            return visitor.VisitIdentifier(this);
        }

        /// <summary>
        /// Replaces QueryNodeLeaf's text conversion with Toolkit.StringUtils.RemoveBrackets.
        /// </summary>
        protected override string Convert(string text) => Toolkit.StringUtils.RemoveBrackets(text);
    }

}
