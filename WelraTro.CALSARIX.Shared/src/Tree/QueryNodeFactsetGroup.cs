using System.Collections.Generic;

namespace WelraTro.CALSARIX.Shared.Tree
{
    /// <summary>
    /// A group of attributes, conditions and links that picks a factset; new groups default to
    /// Merged.
    /// </summary>
    public class QueryNodeFactsetGroup : QueryNode
    {
        public QueryNodeFactsetGroup()
        {
            // Starts with an empty attribute collection so items can be added straight away.
            AttributeNodes = new QueryNodeAttributeCollection();
            FactsetGroupType = FactsetGroupType.Merged;
        }

        /// <summary>
        /// AttributeNodes is an attribute collection containing
        /// the attributes in the factset group - Dim + Attr = Id
        /// </summary>
        public QueryNodeAttributeCollection AttributeNodes { get; set; }

        /// <summary>
        /// The set of conditions which apply, which are made
        /// up of AND and OR expression nodes, which contain
        /// attribute lists, other and and OR nodes, and values
        /// </summary>
        public QueryNodePredicateExpression ConditionPart { get; set; }

        /// <summary>
        /// The name of the cube based on the combination of
        /// dimensions in the cube
        /// </summary>
        public string MasterFactsetName { get; set; }

        /// <summary>
        /// The name of the factset to be used in linking
        /// </summary>
        public string DetailFactsetName { get; set; }
        /// <summary>
        /// The function used to create all dates
        /// </summary>
        public string FunctionDefinitionName { get; set; }
        
        /// <summary>
        /// The collection of relationships between rql and cube traversal
        /// </summary>
        public QueryNodeLinkCollection Links { get; set; }
   
        /// <summary>
        /// The primary dimensions for this factset 
        /// </summary>
        public IEnumerable<string> PrimaryDimensions { get; set; }

        /// <summary>
        /// The primary attributes for this factset 
        /// </summary>
        public IEnumerable<QueryNodeAttribute> PrimaryAttributes { get; set; }

        public override QueryNode Accept(IQueryVisitor visitor)
        {
            return visitor.VisitFactsetGroup(this);
        }

        /// <summary>
        /// Set to Merged by the constructor until changed.
        /// </summary>
        public FactsetGroupType FactsetGroupType { get; set; }
    }
}
