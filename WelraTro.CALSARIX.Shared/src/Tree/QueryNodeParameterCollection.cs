/*
 * Collection of parameter nodes, each pairing a dimension attribute name with a leaf value; beyond
 * its constructors it only adds visitor dispatch to VisitParameterCollection.
 */
using System.Collections.Generic;

namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// The QueryNodeParameterCollection class.
    /// </summary>
    public class QueryNodeParameterCollection : QueryNodeCollection<QueryNodeParameter>
    {
        /// <inheritdoc/>
        public QueryNodeParameterCollection() : base() { }

        /// <inheritdoc/>
        public QueryNodeParameterCollection(IEnumerable<QueryNodeParameter> parameters) : base(parameters) { }

        /// <inheritdoc/>
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            return visitor.VisitParameterCollection(this);
        }
    }
}
