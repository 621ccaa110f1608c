/*
 * Cuts a query's predicate expressions and parameters down to what a given set of dimensions
 * supports. Conditions are pruned by RemoveConditionVisitor on a clone of the expression, and
 * parameters are checked against the keep list and the runtime model.
 */
using WelraTro.CALSARIX.MetaProcessing.Visitor;
using WelraTro.CALSARIX.Shared.Tree;
using System.Collections.Generic;
using System.Linq;
namespace WelraTro.CALSARIX.MetaProcessing
{
    public partial class NodeRemover
    {
        public QueryNodePredicateExpression RemoveInvalidConditions(QueryNodePredicateExpression cond, IEnumerable<string> keepDimensions)
        {
            // A null expression is passed through as null.
            if (cond == null) return null;
            var cloned = (QueryNodePredicateExpression)cond.Clone();
            var remover = new RemoveConditionVisitor(keepDimensions);
            return remover.RemoveInvalidConditions(cloned);
        }

        public QueryNodeParameterCollection RemoveInvalidParameters(QueryNodeParameterCollection collection, IReadOnlyCollection<string> keepDimensions, Framework.Meta.MetaModel runtimeModel)
        {
            return new QueryNodeParameterCollection(collection.Where(param =>
            {
                var dimName = ((QueryNodeLeaf)param.ParameterName.Dimension).Value;
                var paramName = ((QueryNodeLeaf)param.ParameterName.Attribute).Value;

                // A parameter stays only if its dimension is kept and the runtime model's
                // dimension declares a parameter of that name; an unknown dimension or a null
                // parameter list counts as not found.
                if (!keepDimensions.Contains(dimName)) return false;
                return runtimeModel.FindDimension(dimName)?.Parameters?.Any(p => p.Name == paramName) ?? false;
            }));
        }
    }
}
