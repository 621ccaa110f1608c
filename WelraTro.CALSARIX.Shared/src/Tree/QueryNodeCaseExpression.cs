/*
 * CASE expression node holding an ordered list of WHEN/THEN pairs and an optional ELSE. The
 * constructor always leaves a non-null list. AddCase, AddWhenThenExpression and SetElse return the
 * node so that a CASE can be built in one chained expression. Accept dispatches to
 * VisitCaseExpression.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace WelraTro.CALSARIX.Shared.Tree
{
    [DebuggerDisplay("{DebuggerDisplay()}")]
    public class QueryNodeCaseExpression : QueryNodeAdditiveExpression, IIdNode
    {
        public QueryNodeCaseExpression(IEnumerable<QueryNodeWhenThenExpression> whenThenExpressions = null,
            QueryNode elseExpression = null)
        {
            // Copies the given pairs into a new list, so later changes to the caller's sequence
            // don't reach this node. A null argument gives an empty list.
            WhenThenExpressions = whenThenExpressions == null
                ? new List<QueryNodeWhenThenExpression>()
                : new List<QueryNodeWhenThenExpression>(whenThenExpressions);
            // A null ELSE is kept as null.
            ElseExpression = elseExpression;
        }

        public QueryNode ElseExpression { get; set; }

        public string Id { get; set; }

        /// <summary>
        /// Settable, so assigning null here would make the Add methods throw.
        /// </summary>
        public List<QueryNodeWhenThenExpression> WhenThenExpressions { get; set; }

        public override QueryNode Accept(IQueryVisitor visitor)
        {
            return visitor.VisitCaseExpression(this);
        }

        /// <summary>
        /// Appends in call order, which is the order the WHEN branches are held in.
        /// </summary>
        public QueryNodeCaseExpression AddCase(QueryNodeWhenThenExpression whenThen)
        {
            WhenThenExpressions.Add(whenThen);
            return this;
        }

        /// <summary>
        /// Behaves exactly like AddCase.
        /// </summary>
        public QueryNodeCaseExpression AddWhenThenExpression(QueryNodeWhenThenExpression expr)
        {
            WhenThenExpressions.Add(expr);
            return this;
        }

        /// <summary>
        /// Replaces any previous ELSE, and null clears it.
        /// </summary>
        public QueryNodeCaseExpression SetElse(QueryNode elseExpression)
        {
            ElseExpression = elseExpression;
            return this;
        }
    }
}
