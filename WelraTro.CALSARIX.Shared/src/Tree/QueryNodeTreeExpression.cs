/*
 * A predicate node that holds a tree name, a dimension attribute with a string value, and a
 * from-level and a to-level. All of them are read-only after construction, and the node dispatches
 * to the visitor's tree-expression method.
 */
namespace WelraTro.CALSARIX.Shared.Tree
{
    public class QueryNodeTreeExpression : QueryNodePredicateExpression
    {
        /// <summary>
        /// The constructor takes the attribute and value after the tree name but before the two
        /// levels, which is a different order from the property list.
        /// </summary>
        public QueryNodeTreeExpression(QueryNodeIdentifier treeName, QueryNodeDimensionAttribute attribute,
            QueryNodeStringConstant value, QueryNodeLevel levelFrom, QueryNodeLevel levelTo)
        {
            TreeName = treeName;
            LevelFrom = levelFrom;
            LevelTo = levelTo;
            LevelAttribute = attribute;
            LevelValue = value;
        }

        public QueryNodeDimensionAttribute LevelAttribute { get; }

        public QueryNodeStringConstant LevelValue { get; }

        public QueryNodeLevel LevelFrom { get; }

        public QueryNodeLevel LevelTo { get; }

        public QueryNodeIdentifier TreeName { get; }

        public override QueryNode Accept(IQueryVisitor visitor) => visitor.VisitTreeExpression(this);
    }
}
