/*
 * Ordered list of declarations that cannot be replaced after construction. AddDeclare appends and
 * returns the list for chaining, and Accept dispatches to VisitDeclareList.
 */
using System.Collections.Generic;

namespace WelraTro.CALSARIX.Shared.Tree
{
    public class QueryNodeDeclareList : QueryNode
    {
        private readonly List<QueryNodeDeclare> _declareList;

        public QueryNodeDeclareList()
        {
            _declareList = new List<QueryNodeDeclare>();
        }

        public IEnumerable<QueryNodeDeclare> DeclareList
        {
            // Read-only view over the list, so additions go through AddDeclare.
            get { return _declareList; }
        }

        public QueryNodeDeclareList AddDeclare(QueryNodeDeclare item)
        {
            _declareList.Add(item);
            return this;
        }

        
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            return visitor.VisitDeclareList(this);
        }
    }
}
