/*
 * Configuration node pairing a design dimension with a runtime dimension and an ordered list of
 * parameter strings. Accept dispatches to VisitConsolidation.
 */
using System.Collections.Generic;

namespace WelraTro.CALSARIX.Shared.Tree
{
    public class QueryNodeConsolidation : QueryNodeConfiguration
    {
        /// <summary>
        /// Only the text of each parameter leaf is kept, not the leaf node.
        /// </summary>
        private readonly List<string> _parameters;
        public QueryNodeConsolidation(QueryNodeIdentifier designDimension, QueryNodeIdentifier runtimeDimension)
        {
            RuntimeDimension = runtimeDimension;
            DesignDimension = designDimension;
            _parameters = new List<string>();
        }

        public QueryNodeIdentifier DesignDimension { get; }

        public QueryNodeIdentifier RuntimeDimension { get; }

        /// <summary>
        /// Exposes the list as IEnumerable, so parameters can be added only through AddParameter.
        /// </summary>
        public IEnumerable<string> Parameters { get { return _parameters; } }

        public override QueryNode Accept(IQueryVisitor visitor)
        {
            return visitor.VisitConsolidation(this);
        }

        public QueryNodeConsolidation AddParameter(QueryNodeLeaf item)
        {
            // Stores item.Value and drops the leaf node. A null item throws
            // NullReferenceException.
            _parameters.Add(item.Value);
            return this;
        }
    }
}
