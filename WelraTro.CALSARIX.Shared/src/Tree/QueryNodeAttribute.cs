/*
 * Attribute reference node identified by a dimension and attribute name, plus an optional function
 * definition and link chain. Equals and GetHashCode give it value semantics, which Distinct,
 * HashSet and IndexOf in the visitors and collections rely on. Id and DimensionId are ignored by
 * equality. QueryNodeAttributeCollection is the visitable list of these nodes, with a fluent
 * AddItem and a ShallowClone that shares the item instances.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using NClone.MetadataProviders;

namespace WelraTro.CALSARIX.Shared.Tree
{
    [DebuggerDisplay("Attr = {DimensionName}.{AttributeName}, Fct = {FunctionDefinitionName}")]
    [CustomReplicationBehavior(ReplicationBehavior.Copy)]
    public class QueryNodeAttribute : QueryNodeAdditiveExpression, IEquatable<QueryNodeAttribute>, IIdNode
    {
        public string AttributeName
        {
            // Reads through DimensionAttribute and its Attribute with no null checks. On an
            // instance made by the parameterless constructor, this throws until DimensionAttribute
            // is assigned.
            get { return DimensionAttribute.Attribute.Value; }
        }

        /// <summary>
        /// Leaves DimensionAttribute null, so the name properties and equality need it assigned
        /// before use.
        /// </summary>
        public QueryNodeAttribute()
        {
            
        }
        public QueryNodeAttribute(string dimensionName, string attributeName)
        {
            // Wraps both names in identifier nodes.
            DimensionAttribute = new QueryNodeDimensionAttribute(new QueryNodeIdentifier(dimensionName), new QueryNodeIdentifier(attributeName));
        }

        public QueryNodeDimensionAttribute DimensionAttribute { get; set; }

        public string DimensionId { get; set; }

        public string DimensionName
        {
            // Null when there is no dimension identifier. DimensionAttribute itself must still be
            // non-null.
            get { return DimensionAttribute.Dimension?.Value; }
        }

        public QueryNodeFunctionDefinitionName FunctionDefinition { get; set; }

        public string FunctionDefinitionName
        {
            // Null when no function definition is set.
            get { return FunctionDefinition?.Value; }
        }

        public string Id { get; set; }

        public QueryNodeLinkChain LinkChain { get; set; }

        public override QueryNode Accept(IQueryVisitor visitor)
        {
            return visitor.VisitAttribute(this);
        }

        public override bool Equals(object obj)
        {
            // A non-attribute or null argument becomes null through the as cast and compares
            // unequal.
            return Equals(obj as QueryNodeAttribute);
        }

        public bool Equals(QueryNodeAttribute attr)
        {
            // Two attributes with different Ids but the same Sales.Amount name, the same function
            // and no link chains compare equal. Link chains must be both null, or both present and
            // equal.
            return attr != null &&
                DimensionName == attr.DimensionName
                && AttributeName == attr.AttributeName
                && FunctionDefinitionName == attr.FunctionDefinitionName
                && ((LinkChain == null && attr.LinkChain == null) || (LinkChain != null && attr.LinkChain != null && LinkChain.Equals(attr.LinkChain)));
        }

        public override int GetHashCode()
        {
            // Combines the parts with XOR, and a null part contributes 0.
            return (DimensionName?.GetHashCode() ?? 0) 
                ^ AttributeName.GetHashCode() 
                ^ (FunctionDefinition?.GetHashCode() ?? 0)
                ^ (LinkChain?.GetHashCode() ?? 0);
        }
    }

    /// <summary>
    /// Unlike the base collection, whose Accept throws, this one dispatches to
    /// VisitAttributeCollection.
    /// </summary>
    public class QueryNodeAttributeCollection : QueryNodeCollection<QueryNodeAttribute>
    {
        public override QueryNode Accept(IQueryVisitor visitor)
        {
            return visitor.VisitAttributeCollection(this);
        }

        /// <summary>
        /// Returns the same collection so that calls can be chained.
        /// </summary>
        public QueryNodeAttributeCollection AddItem(QueryNodeAttribute item)
        {
            Add(item);
            return this;
        }

        /// <summary>
        /// This method is used in cases where we want to use the same attribute Ids in different
        /// aggregations, and when one application will end up overwriting the Ids of the other. An
        /// example of this is in KPI, where it might use the same attribute in both the numerator
        /// and the denominator.
        /// </summary>
        public QueryNodeAttributeCollection ShallowClone()
        {
            // Holds the same attribute instances. Adding or removing items is independent of the
            // source, but changes to an item are seen through both collections.
            var collection = new QueryNodeAttributeCollection();
            collection.AddRange(this);
            return collection;
        }
    }
}
