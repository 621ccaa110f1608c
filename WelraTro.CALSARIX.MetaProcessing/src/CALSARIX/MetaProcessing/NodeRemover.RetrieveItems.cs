// Other half of NodeRemover: keeps the retrieve items whose dimensions lie in the partition.
using WelraTro.CALSARIX.MetaProcessing.Visitor;
using WelraTro.CALSARIX.Shared.Tree;
using System.Collections.Generic;
using System.Linq;
namespace WelraTro.CALSARIX.MetaProcessing
{
    public partial class NodeRemover
    {
        /// <summary>
        /// Builds a new list and leaves the input untouched, and the kept items stay in their input
        /// order. Names are matched exactly through Contains.
        /// </summary>
        public QueryNodeRetrieveList RemoveRetrieveItems(QueryNodeRetrieveList list, IEnumerable<string> keepDimensions)
        {
            var result = new QueryNodeRetrieveList();
            foreach (var item in list)
            {
                var dims = new PrimaryPartitionNodeAttributeVisitor().GetUniqueDimensionNames(item);
                // An item whose visitor finds no dimensions is dropped, because All by itself
                // would return true for an empty set and keep it.
                if (dims.Any() && dims.All(keepDimensions.Contains))
                    result.Add(item);
            }
            return result;
        }
    }
}
