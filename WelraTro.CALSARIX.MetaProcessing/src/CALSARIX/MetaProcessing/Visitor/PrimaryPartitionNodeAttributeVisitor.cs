/*
 * Collects node attributes like NodeAttributeVisitor, but only from output parts. Partitions and
 * retrieve queries visit just their retrieve list, and a WHEN/THEN visits just its THEN, so
 * attributes used only in conditions, filters or WHEN tests are skipped.
 */
using WelraTro.CALSARIX.Shared;
using WelraTro.CALSARIX.Shared.Tree;

namespace WelraTro.CALSARIX.MetaProcessing.Visitor
{
    public class PrimaryPartitionNodeAttributeVisitor : NodeAttributeVisitor
    {
        public override QueryNode VisitPartition(QueryNodePartition item)
        {
            item.RetrieveList.Accept(this);
            return null;
        }

        public override QueryNode VisitRetrieveQuery(QueryNodeRetrieveQuery item)
        {
            item.RetrieveList.Accept(this);
            return null;
        }

        public override QueryNode VisitWhenThenExpression(QueryNodeWhenThenExpression item)
        {
            item.Then.Accept(this);
            return null;
        }

        public PrimaryPartitionNodeAttributeVisitor() : base(true){}
    }
}
