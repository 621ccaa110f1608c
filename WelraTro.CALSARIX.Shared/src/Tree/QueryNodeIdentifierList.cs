/*
 * Ordered list of identifier nodes. AddObjectName appends and returns the list for chaining, and
 * Accept dispatches to VisitIdentifierList.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace WelraTro.CALSARIX.Shared.Tree
{
    [DebuggerDisplay("{DebuggerDisplay()}")]
    public class QueryNodeIdentifierList : QueryNode
    {
        /// <summary>
        /// Created once in the constructor and never null.
        /// </summary>
        private readonly IList<QueryNodeIdentifier> _objectNames;

        public QueryNodeIdentifierList()
        {
            _objectNames = new List<QueryNodeIdentifier>();
        }

        /// <summary>
        /// Read-only view over the names, so additions go through AddObjectName.
        /// </summary>
        public IEnumerable<QueryNodeIdentifier> ObjectNames
        {
            get { return _objectNames; }
        }

        public override QueryNode Accept(IQueryVisitor visitor)
        {
            return visitor.VisitIdentifierList(this);
        }

        /// <summary>
        /// Keeps insertion order and allows duplicates.
        /// </summary>
        public QueryNodeIdentifierList AddObjectName(QueryNodeIdentifier objectName)
        {
            _objectNames.Add(objectName);
            return this;
        }
    }
}
