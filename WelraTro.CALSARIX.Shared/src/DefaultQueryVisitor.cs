/*
 * Walks a tree of query nodes: each Visit method descends into a node's children, rebuilds the
 * node from what the children return, or does nothing, depending on two flags fixed at
 * construction. Children are reached through Accept(this), which calls back into the matching
 * Visit method, so a derived class that overrides one method changes how that node kind is handled
 * wherever it appears. When both flags are on, many compound nodes are rebuilt from their visited
 * children, and a null from a child usually drops that child or makes the parent null too. When
 * the return flag is off, every method returns null, and the walk exists only for the side effects
 * of overrides. The partition, retrieve item, link and link collection methods write visited
 * results back into the existing node instead of, or as well as, building a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelraTro.CALSARIX.Shared.Tree;

namespace WelraTro.CALSARIX.Shared
{
     /// <summary>
     /// Abstract base for visitors. Derived classes override only the node kinds they care about
     /// and inherit the default walk or rebuild for the rest.
     /// </summary>
     public abstract class DefaultQueryVisitor : IQueryVisitor
     {
          /// <summary>
          /// When true, leaf nodes return themselves and compound nodes return a rebuilt or updated
          /// node. When false, every method returns null.
          /// </summary>
          private readonly bool _returnItemAsDefault;
          /// <summary>
          /// When false, no method calls Accept on any child, so only the node handed to the first
          /// call is visited.
          /// </summary>
          private readonly bool _visitChildrenAsDefault;

          /// <summary>
          /// Visits children but returns nothing, which suits a pure read-only walk such as
          /// collecting identifiers in an override.
          /// </summary>
          protected DefaultQueryVisitor ()
               : this(true, false)
          {
          }

          /// <summary>
          /// The parameters come in the opposite order to the fields. With (false, true), leaves
          /// return themselves, but most compound nodes return null because rebuilding needs
          /// visited children.
          /// </summary>
          protected DefaultQueryVisitor ( bool visitChildrenAsDefault, bool returnItemAsDefault )
          {
               this._visitChildrenAsDefault = visitChildrenAsDefault;
               this._returnItemAsDefault = returnItemAsDefault;
          }

          #region IQueryVisitor Members

          /// <summary>
          /// Returns null under both flags and does not dispatch to any of the specific methods.
          /// </summary>
          public virtual QueryNode Visit ( QueryNode node )
          {
               return null;
          }

          /// <summary>
          /// Rebuilds the aggregation around the visited inner expression. The aggregation kind,
          /// OrderBy and AllValues are copied over without being visited.
          /// </summary>
          public virtual QueryNode VisitAggregation ( QueryNodeAggregation item )
          {
               if ( _visitChildrenAsDefault && item.InnerExpression != null )
               {
                    var visitedItem = item.InnerExpression.Accept ( this );
                    // If the inner expression visits to null, the whole aggregation is dropped
                    // rather than kept with an empty body.
                    if ( _returnItemAsDefault && visitedItem != null )
                    {
                         return new QueryNodeAggregation ( item.Aggregation, visitedItem, item.OrderBy, item.AllValues );
                    }
               }
               return null;
          }

          /// <summary>
          /// Both sides are visited before any pruning decision is made, so overrides see the left
          /// side and then the right side even when one of them will be discarded.
          /// </summary>
          public virtual QueryNode VisitAndOrExpression ( QueryNodeAndOrExpression item )
          {
               QueryNode visitedLeft = null;
               QueryNode visitedRight = null;
               if ( _visitChildrenAsDefault )
               {
                    if (item.Left!=null)
                    {
                         visitedLeft = item.Left.Accept ( this );
                    }
                    if ( item.Right != null )
                    {
                         visitedRight = item.Right.Accept ( this );
                    }
               }
               // Null sides are pruned. For (A AND B) where B visits to null, the result is just
               // A, and the operator disappears.
               if ( _returnItemAsDefault )
               {
                    if ( visitedLeft == null && visitedRight == null )
                    {
                         return null;
                    }
                    if ( visitedLeft == null )
                    {
                         return visitedRight;
                    }
                    if ( visitedRight == null )
                    {
                         return visitedLeft;
                    }
                    // Both results must be predicate expressions. Anything else makes this cast
                    // throw InvalidCastException.
                    return new QueryNodeAndOrExpression ( (QueryNodePredicateExpression)visitedLeft, (QueryNodePredicateExpression)visitedRight, item.Op );
               }
               return null;
          }

          /// <summary>
          /// The dimension attribute, function definition and link chain are visited only for their
          /// side effects. Their results are discarded, and the original attribute is returned
          /// unchanged.
          /// </summary>
          public virtual QueryNode VisitAttribute ( QueryNodeAttribute item )
          {
               if ( _visitChildrenAsDefault )
               {
                    if ( item.DimensionAttribute != null )
                    {
                         item.DimensionAttribute.Accept ( this );
                    }
                    if ( item.FunctionDefinition != null )
                    {
                         item.FunctionDefinition.Accept ( this );
                    }
                    if ( item.LinkChain != null )
                    {
                         item.LinkChain.Accept ( this );
                    }
               }
               if ( _returnItemAsDefault )
               {
                    return item;
               }
               return null;
          }

          /// <summary>
          /// Returns null even in a rebuilding walk, so a parent that needs this collection's
          /// result gets nothing back from here.
          /// </summary>
          public virtual QueryNode VisitAttributeCollection ( QueryNodeAttributeCollection item )
          {
               if ( _visitChildrenAsDefault )
                    foreach ( QueryNodeAttribute attributeNode in item )
                         attributeNode.Accept ( this );
               return null;
          }

          /// <summary>
          /// Takes the same node type as VisitDimensionAttribute but never rebuilds. Dimension and
          /// Attribute are visited and their results are discarded.
          /// </summary>
          public virtual QueryNode VisitAttributeQualified ( QueryNodeDimensionAttribute item )
          {
               if ( _visitChildrenAsDefault )
               {
                    if ( item.Dimension != null )
                    {
                         item.Dimension.Accept ( this );
                    }
                    if ( item.Attribute != null )
                    {
                         item.Attribute.Accept ( this );
                    }
               }
               return null;
          }

          /// <summary>
          /// Visits the inner expression, then the lower bound, then the upper bound. The node is
          /// rebuilt only when all three return non-null.
          /// </summary>
          public virtual QueryNode VisitBetweenExpression ( QueryNodeBetweenExpression item )
          {
               if ( _visitChildrenAsDefault )
               {
                    QueryNode visitedInnerExpr = null;
                    QueryNode visitedLower = null;
                    QueryNode visitedUpper = null;
                    if ( item.InnerExpression != null )
                    {
                         visitedInnerExpr = item.InnerExpression.Accept ( this );
                    }
                    if ( item.Lower != null )
                    {
                         visitedLower = item.Lower.Accept ( this );
                    }
                    if ( item.Upper != null )
                    {
                         visitedUpper = item.Upper.Accept ( this );
                    }
                    // One null part drops the whole between. For example, a lower bound that
                    // visits to null makes this method return null, even if the inner expression
                    // and upper bound survived. Not is copied over unchanged.
                    if ( _returnItemAsDefault && visitedInnerExpr != null && visitedLower != null && visitedUpper != null )
                    {
                         return new QueryNodeBetweenExpression ( visitedInnerExpr, visitedLower, visitedUpper, item.Not );
                    }
               }
               return null;
          }

          /// <summary>
          /// Both operands must survive the visit for the node to be rebuilt. The operator Op is
          /// copied over as it is.
          /// </summary>
          public virtual QueryNode VisitBinaryExpression ( QueryNodeBinaryExpression item )
          {
               if ( _visitChildrenAsDefault )
               {
                    QueryNode visitedLeft = null;
                    QueryNode visitedRight = null;
                    if ( item.Left != null )
                    {
                         visitedLeft = item.Left.Accept ( this );
                    }
                    if ( item.Right != null )
                    {
                         visitedRight = item.Right.Accept ( this );
                    }
                    // A single null operand, for example from a function call that visits to null,
                    // makes the whole binary expression null.
                    if ( _returnItemAsDefault && visitedLeft != null && visitedRight != null )
                    {
                         return new QueryNodeBinaryExpression ( visitedLeft, visitedRight, item.Op );
                    }
               }
               return null;
          }

          /// <summary>
          /// Each when/then pair is visited in order. Pairs that return null, or return something
          /// other than a when/then node, are filtered out before rebuilding.
          /// </summary>
          public virtual QueryNode VisitCaseExpression(QueryNodeCaseExpression item)
          {
              if (_visitChildrenAsDefault)
              {
                  var visitedWhenThenExprs = item.WhenThenExpressions.Select(wte => wte.Accept(this) as QueryNodeWhenThenExpression).Where(wte => wte != null).ToList();
                  QueryNode visitedElseExpr = null;
                  if (item.ElseExpression != null)
                  {
                      visitedElseExpr = item.ElseExpression.Accept(this);
                  }
                  // If at least one pair survives, a new case is built, and its else part may be
                  // null if the else visited to null.
                  if (_returnItemAsDefault && visitedWhenThenExprs.Any())
                  {
                      return new QueryNodeCaseExpression(visitedWhenThenExprs, visitedElseExpr);
                  }
                  // If no pair survives but the else does, the else stands in for the whole case.
                  // For example, CASE WHEN a THEN b ELSE c whose only pair drops becomes just c.
                  if (_returnItemAsDefault && visitedElseExpr != null)
                  {
                      return visitedElseExpr;
                  }
              }
              return null; 
          }

          /// <summary>
          /// Unlike binary expressions, this method checks the return flag outside the child block.
          /// With (false, true), both sides stay null, so it returns null.
          /// </summary>
          public virtual QueryNode VisitCompareExpression ( QueryNodeCompareExpression item )
          {
               QueryNode visitedLeft = null;
               QueryNode visitedRight = null;
               if ( _visitChildrenAsDefault )
               {
                    if ( item.Left != null )
                    {
                         visitedLeft = item.Left.Accept ( this );
                    }
                    if ( item.Right != null )
                    {
                         visitedRight = item.Right.Accept ( this );
                    }
               }
               if ( _returnItemAsDefault )
               {
                    // Either side visiting to null drops the comparison entirely.
                    if ( visitedLeft == null || visitedRight == null )
                         return null;
                    return new QueryNodeCompareExpression ( visitedLeft, visitedRight, item.Op );
               }
               return null;
          }

          /// <summary>
          /// Walks every configuration for side effects only and never returns a rebuilt
          /// collection.
          /// </summary>
          public virtual QueryNode VisitConfigurationCollection(QueryNodeConfigurationCollection item)
          {
               if (_visitChildrenAsDefault)
                    foreach (QueryNodeConfiguration conf in item)
                         conf.Accept(this);
               return null;
          }

          /// <summary>
          /// No null check guards these two calls, unlike most methods here, so both dimensions
          /// must be set whenever child visiting is on.
          /// </summary>
          public virtual QueryNode VisitConsolidation ( QueryNodeConsolidation item )
          {
               if ( _visitChildrenAsDefault )
               {
                    (( QueryNode )item.DesignDimension).Accept ( this );
                    (( QueryNode )item.RuntimeDimension).Accept ( this );
               }
               return null;
          }

          /// <summary>
          /// The variable name is always visited. The value is visited only when HasValue reports
          /// one, so a declaration without a value never touches VariableValue.
          /// </summary>
          public virtual QueryNode VisitDeclare(QueryNodeDeclare item)
          {
               if (_visitChildrenAsDefault)
               {
                    (item.VariableName).Accept(this);
                    if (item.HasValue)
                         (item.VariableValue).Accept(this);
               }
               return null;
          }

          /// <summary>
          /// Visits each declaration in list order and discards the results.
          /// </summary>
          public virtual QueryNode VisitDeclareList(QueryNodeDeclareList item)
          {
               if (_visitChildrenAsDefault)
                    foreach (QueryNodeDeclare declStmt in item.DeclareList)
                         declStmt.Accept(this);
               return null;
          }

          /// <summary>
          /// Visits the dimension and then the attribute, and rebuilds whenever the return flag is
          /// set.
          /// </summary>
          public virtual QueryNode VisitDimensionAttribute ( QueryNodeDimensionAttribute item )
          {
               if ( _visitChildrenAsDefault )
               {
                    QueryNode visitedDim = null;
                    QueryNode visitedAttr = null;
                    if ( item.Dimension != null )
                    {
                         visitedDim = item.Dimension.Accept ( this );
                    }
                    if ( item.Attribute != null )
                    {
                         visitedAttr = item.Attribute.Accept ( this );
                    }
                    if ( _returnItemAsDefault )
                    {
                         // Unlike most rebuilds, this one does not require non-null parts. A
                         // missing or null-visited dimension or attribute becomes null in the new
                         // node. Non-null results must be identifiers, or the cast throws.
                         return new QueryNodeDimensionAttribute ( ( QueryNodeIdentifier ) visitedDim, ( QueryNodeIdentifier ) visitedAttr );
                    }
               }
               return null;
          }

          /// <summary>
          /// Visits the group and then the name, for side effects only.
          /// </summary>
          public virtual QueryNode VisitExpressionIdentifier(QueryNodeExpressionIdentifier item)
          {
            if (_visitChildrenAsDefault)
            {
              if (item.ExpressionGroup != null)
                item.ExpressionGroup.Accept(this);
              if (item.ExpressionName != null)
                item.ExpressionName.Accept(this);
            }
            return null;
          }

          /// <summary>
          /// Visits attribute nodes, the condition part and then the links, in that order. All
          /// results are discarded, so the group is never rebuilt.
          /// </summary>
          public virtual QueryNode VisitFactsetGroup(QueryNodeFactsetGroup item)
          {
               if (_visitChildrenAsDefault)
               {
                    if ( item.AttributeNodes != null )
                    {
                         item.AttributeNodes.Accept ( this );
                    }
                    if ( item.ConditionPart != null )
                    {
                         item.ConditionPart.Accept ( this );
                    }
                    if ( item.Links != null )
                    {
                         item.Links.Accept ( this );
                    }
                    }
               return null;
          }

          /// <summary>
          /// Visits each group in collection order and returns null.
          /// </summary>
          public virtual QueryNode VisitFactsetGroupCollection(QueryNodeFactsetGroupCollection item)
          {
               if ( _visitChildrenAsDefault )
                    foreach ( QueryNodeFactsetGroup group in item )
                         group.Accept ( this );
               return null;
          }

          /// <summary>
          /// No null check here, so InnerExpression must be set whenever child visiting is on.
          /// </summary>
          public virtual QueryNode VisitFactsetGroupItem(QueryNodeFactsetGroupItem item)
          {
               if (_visitChildrenAsDefault)
                    item.InnerExpression.Accept(this);
               return null;
          }

          public virtual QueryNode VisitFactsetGroupItemCollection(QueryNodeFactsetGroupItemCollection item)
          {
               if (_visitChildrenAsDefault)
                    foreach (QueryNodeFactsetGroupItem prod in item)
                         prod.Accept(this);
               return null;
          }

          /// <summary>
          /// Parameters are visited but the call is never rebuilt. In a rebuilding walk, a parent
          /// that needs both operands, such as a binary or compare expression, therefore also
          /// returns null unless this method is overridden.
          /// </summary>
          public virtual QueryNode VisitFunctionCallExpression(QueryNodeFunctionCallExpression item)
          {
               if ( _visitChildrenAsDefault )
               {
                    foreach ( QueryNode production in item.FunctionParameters )
                    {
                         production.Accept ( this );
                    }
               }
               return null;
          }

          /// <summary>
          /// Ignores the child flag and, when returning is on, passes the name through unchanged.
          /// </summary>
          public virtual QueryNode VisitFunctionDefinitionName(QueryNodeFunctionDefinitionName item)
          {
               // return null in order to not visit name
               if (_returnItemAsDefault)
               {
                    return item;
               }
               return null;
          }

          /// <summary>
          /// Visits each name in order and returns null.
          /// </summary>
          public virtual QueryNode VisitFunctionDefinitionNameCollection(QueryNodeFunctionDefinitionNameCollection item)
          {
               if (_visitChildrenAsDefault)
               {
                    foreach (QueryNodeFunctionDefinitionName prod in item)
                    {
                         prod.Accept(this);
                    }
               }
               return null;
          }

          /// <summary>
          /// Returning the identifier itself is what lets the compound nodes around it be rebuilt.
          /// With the return flag off, every parent that needs this result collapses to null.
          /// </summary>
          public virtual QueryNode VisitIdentifier(QueryNodeIdentifier item)
          {
               if (_returnItemAsDefault)
               {
                    return item;
               }
               return null;
          }

          /// <summary>
          /// Visits each identifier in ObjectNames in order.
          /// </summary>
          public virtual QueryNode VisitIdentifierList(QueryNodeIdentifierList item)
          {
               if (_visitChildrenAsDefault)
               {
                    foreach (QueryNodeIdentifier ident in item.ObjectNames)
                    {
                         ident.Accept(this);
                    }
               }
               return null;
          }

          /// <summary>
          /// Only the index columns are visited.
          /// </summary>
          public virtual QueryNode VisitIndex(QueryNodeIndex item)
          {
               if (_visitChildrenAsDefault)
               {
                    if (item.IndexColumns != null)
                    {
                         item.IndexColumns.Accept(this);
                    }
               }
               return null;
          }

          /// <summary>
          /// Only the expression is required. The range is kept if its visit yields a range
          /// expression, and otherwise the new node carries a null range.
          /// </summary>
          public virtual QueryNode VisitInRangeExpression(QueryNodeInRangeExpression item)
          {
               if (_visitChildrenAsDefault)
               {
                    QueryNode visitedExpr = null;
                    QueryNodeRangeExpression visitedRange = null;
                    if (item.Expression != null)
                    {
                         visitedExpr = item.Expression.Accept(this);
                    }
                    if (item.Range != null)
                    {
                         // VisitRangeExpression returns the same range object when returning is
                         // on, so the rebuilt node normally shares the original range.
                         visitedRange = item.Range.Accept(this) as QueryNodeRangeExpression;
                    }
                    if (_returnItemAsDefault && visitedExpr != null)
                    {
                         return new QueryNodeInRangeExpression(visitedExpr, visitedRange, item.Not);
                    }
               }
               return null;
          }

          /// <summary>
          /// Leaf constant: returns itself when returning is on, under both settings of the child
          /// flag.
          /// </summary>
          public virtual QueryNode VisitIntegerConstant(QueryNodeIntegerConstant item)
          {
               if (_returnItemAsDefault)
               {
                    return item;
               }
               return null;
          }
          /// <summary>
          /// Leaf constant handled the same way as the integer constant.
          /// </summary>
          public virtual QueryNode VisitBooleanConstant(QueryNodeBooleanConstant item)
          {
              if (_returnItemAsDefault)
              {
                  return item;
              }
              return null;
          }

          /// <summary>
          /// Rebuilt only when the inner expression survives. The Not flag is copied over.
          /// </summary>
          public virtual QueryNode VisitIsNullExpression(QueryNodeIsNullExpression item)
          {
               if (_visitChildrenAsDefault)
               {
                    if (item.InnerExpression != null)
                    {
                         var visitedExpr = item.InnerExpression.Accept(this);
                         if (_returnItemAsDefault && visitedExpr != null)
                         {
                              return new QueryNodeIsNullExpression(visitedExpr, item.Not);
                         }
                    }
               }
               return null;
          }

          /// <summary>
          /// The inner expression is visited, but the node is never rebuilt, so it returns null
          /// even in a rebuilding walk.
          /// </summary>
          public virtual QueryNode VisitIsTrueExpression(QueryNodeIsTrueExpression item)
          {
               if (_visitChildrenAsDefault && item.InnerExpression != null)
               {
                    item.InnerExpression.Accept(this);
               }
               return null;
          }

          /// <summary>
          /// Visits the left side and then the right side, for side effects only.
          /// </summary>
          public virtual QueryNode VisitKpiBinaryExpression(QueryNodeKpiBinaryExpression item)
          {
               if (_visitChildrenAsDefault)
               {
                    if (item.Left != null)
                    {
                         item.Left.Accept(this);
                    }
                    if (item.Right != null)
                    {
                         item.Right.Accept(this);
                    }
               }
               return null;
          }

          /// <summary>
          /// Visits only the inner expression and returns null.
          /// </summary>
          public virtual QueryNode VisitKpiDefinition(QueryNodeKpiDefinition item)
          {
               if (_visitChildrenAsDefault)
               {
                    if (item.InnerExpression != null)
                    {
                         item.InnerExpression.Accept(this);
                    }
               }
               return null;
          }

          /// <summary>
          /// Visits the group and then the name.
          /// </summary>
          public virtual QueryNode VisitKpiIdentifier(QueryNodeKpiIdentifier item)
          {
               if (_visitChildrenAsDefault)
               {
                    if (item.KpiGroup != null)
                    {
                         item.KpiGroup.Accept(this);
                    }
                    if (item.KpiName != null)
                    {
                         item.KpiName.Accept(this);
                    }
               }
               return null;
          }

          /// <summary>
          /// Visits in this order: Kpi, FunctionDefinitionName, InnerExpression. Results are
          /// discarded.
          /// </summary>
          public virtual QueryNode VisitKpiItem(QueryNodeKpiItem item)
          {
               if (_visitChildrenAsDefault)
               {
                    if (item.Kpi != null)
                    {
                         item.Kpi.Accept(this);
                    }
                    if (item.FunctionDefinitionName != null)
                    {
                         item.FunctionDefinitionName.Accept(this);
                    }
                    if (item.InnerExpression != null)
                    {
                         item.InnerExpression.Accept(this);
                    }
               }
               return null;
          }

          /// <summary>
          /// Unwraps the term. A rebuilding walk returns the visited term itself in place of this
          /// node, so the term wrapper disappears from the rebuilt tree.
          /// </summary>
          public virtual QueryNode VisitKpiTerm(QueryNodeKpiTerm item)
          {
               if (_visitChildrenAsDefault)
               {
                    if (item.Term != null)
                    {
                         var visitedItem = item.Term.Accept(this);
                         if (_returnItemAsDefault && visitedItem != null)
                         {
                              return visitedItem;
                         }
                    }
               }
               return null;
          }

          /// <summary>
          /// Visits only the inner expression.
          /// </summary>
          public virtual QueryNode VisitKpiUnaryExpression(QueryNodeKpiUnaryExpression item)
          {
               if (_visitChildrenAsDefault)
               {
                    if (item.InnerExpression != null)
                    {
                         item.InnerExpression.Accept(this);
                    }
               }
               return null;
          }

          public virtual QueryNode VisitLevel(QueryNodeLevel item)
          {
               // return null in order to not visit name
               return null;
          }

          /// <summary>
          /// LinkConditionTree has no null check, so it must be set when child visiting is on.
          /// </summary>
          public virtual QueryNode VisitLink(QueryNodeLink item)
          {
              // The link chain is not visited on the server (only the link condition tree)
               if (_visitChildrenAsDefault)
               {
                    var visitedChildren = item.LinkConditionTree.Accept(this);
                   // The visited tree is written back onto the original link, and a copy built
                   // from it is returned with the same tree. Both the original and the copy end up
                   // carrying the visited condition, and a result that is not a predicate
                   // expression leaves the original's tree null.
                   if (_returnItemAsDefault)
                   {
                        item.LinkConditionTree = visitedChildren as QueryNodePredicateExpression;
                        return new QueryNodeLink(item) { LinkConditionTree = (QueryNodePredicateExpression)visitedChildren };
                   }
               }
               return null;
          }

          /// <summary>
          /// Links is iterated with List.ForEach. The results are discarded, so the chain itself is
          /// never rebuilt.
          /// </summary>
          public virtual QueryNode VisitLinkChain(QueryNodeLinkChain item)
          {
               if (_visitChildrenAsDefault)
               {
                    item.Links.ForEach(lnk => lnk.Accept(this));
               }
               return null;
          }

          /// <summary>
          /// In a rebuilding walk, the collection is rebuilt in place, and the same collection
          /// object is returned rather than a new one.
          /// </summary>
          public virtual QueryNode VisitLinkCollection(QueryNodeLinkCollection items)
          {
               if (_visitChildrenAsDefault)
               {
                    if (_returnItemAsDefault)
                    {
                         // The snapshot copy is what lets the loop keep reading the old links
                         // after Clear empties the collection.
                         var visitedChildren = new List<QueryNode>(items);
                         items.Clear();
                         foreach (var attr in visitedChildren)
                         {
                              var newAttr = attr.Accept(this) as QueryNodeLink;
                              // Results that are null or not links are dropped. For example, three
                              // links where the second visits to null leave the collection holding
                              // two.
                              if (newAttr != null)
                              {
                                   items.Add(newAttr);
                              }
                         }
                         return items;
                    }
                    // Plain walk when nothing is to be returned.
                    foreach (QueryNodeLink attributeNode in items)
                         attributeNode.Accept(this);
               }
               return null;
          }

          /// <summary>
          /// Visits the dimension and then the link node.
          /// </summary>
          public virtual QueryNode VisitLinkQualified(QueryNodeLinkQualified item)
          {
            // The Link chain is not visited here (only link condition tree)
               if (_visitChildrenAsDefault)
               {
                    if (item.Dimension != null)
                    {
                         item.Dimension.Accept(this);
                    }
                    if (item.Link != null)
                    {
                         item.Link.Accept(this);
                    }
               }
               return null;
          }

          /// <summary>
          /// The inner expression must visit to a predicate expression. Any other result, or null,
          /// drops the whole negation.
          /// </summary>
          public virtual QueryNode VisitNotExpression(QueryNodeNotExpression item)
          {
               if (_visitChildrenAsDefault)
               {
                    if (item.InnerExpression != null)
                    {
                         var visitedExpr = item.InnerExpression.Accept(this) as QueryNodePredicateExpression;
                         if (_returnItemAsDefault && visitedExpr != null)
                         {
                              return new QueryNodeNotExpression(visitedExpr, item.Not);
                         }
                    }
               }
               return null;
          }

          /// <summary>
          /// Leaf: returns itself when returning is on.
          /// </summary>
          public virtual QueryNode VisitNotNull(QueryNodeNotNull item)
          {
               if (_returnItemAsDefault)
               {
                    return item;
               }
               return null;
          }

          /// <summary>
          /// Leaf: returns itself when returning is on.
          /// </summary>
          public virtual QueryNode VisitNull(QueryNodeNull item)
          {
               if (_returnItemAsDefault)
               {
                    return item;
               }
               return null;
          }

          /// <summary>
          /// Visits the qualifier and then the object identifier.
          /// </summary>
          public virtual QueryNode VisitObjectQualified(QueryNodeObjectQualified item)
          {
               if (_visitChildrenAsDefault)
               {
                    if (item.QualifierIdentifier != null)
                    {
                         item.QualifierIdentifier.Accept(this);
                    }
                    if (item.ObjectIdentifier != null)
                    {
                         item.ObjectIdentifier.Accept(this);
                    }
               }
               return null;
          }

          /// <summary>
          /// Visits Start, MaxPages and PageLength, in that order.
          /// </summary>
          public virtual QueryNode VisitPages(QueryNodePages item)
          {
               if (_visitChildrenAsDefault)
               {
                    if (item.Start != null)
                    {
                         item.Start.Accept(this);
                    }
                    if (item.MaxPages!=null)
                    {
                         item.MaxPages.Accept(this);
                    }
                    if (item.PageLength != null)
                    {
                         item.PageLength.Accept(this);
                    }
               }
               return null;
          }

          /// <summary>
          /// Missing parts give null through the null-conditional calls, so every part may be
          /// absent.
          /// </summary>
          public virtual QueryNode VisitPartition(QueryNodePartition item)
          {
               if ( _visitChildrenAsDefault )
               {
                    var visitedRetrieveList = item.RetrieveList?.Accept ( this );
                    var visitedConditionPart = item.ConditionPart?.Accept ( this );
                    var visitedFilterPart = item.FilterPart?.Accept ( this );
                    var visitedFactsetGroups = item.FactsetGroups?.Accept ( this );
                    // In a rebuilding walk, all four properties are overwritten in place and the
                    // same partition is returned. A part that visited to null, such as a filter
                    // whose visit returned null, is cleared on the partition.
                    if ( _returnItemAsDefault )
                    {
                         item.RetrieveList = ( QueryNodeRetrieveList ) visitedRetrieveList;
                         item.ConditionPart = ( QueryNodePredicateExpression ) visitedConditionPart;
                         item.FilterPart = ( QueryNodePredicateExpression ) visitedFilterPart;
                         item.FactsetGroups = ( QueryNodeFactsetGroupCollection ) visitedFactsetGroups;
                         return item;
                    }
               }
               return null;
          }

          /// <summary>
          /// Discards each result, so partitions change only through the in-place writes that
          /// VisitPartition performs.
          /// </summary>
          public virtual QueryNode VisitPartitionCollection(QueryNodePartitionCollection item)
          {
               if (_visitChildrenAsDefault)
                    foreach (QueryNodePartition partition in item)
                         partition.Accept ( this );
               return null;
          }

          /// <summary>
          /// Both values are required. One null value drops the element.
          /// </summary>
          public virtual QueryNode VisitRangeElementExpression(QueryNodeRangeElement item)
          {
               if (_visitChildrenAsDefault)
               {
                    QueryNode visitedValue1 = null;
                    QueryNode visitedValue2 = null;
                    if (item.Value1 != null)
                    {
                         visitedValue1 = item.Value1.Accept(this);
                    }
                    if (item.Value2 != null)
                    {
                         visitedValue2 = item.Value2.Accept(this);
                    }
                    if (_returnItemAsDefault && visitedValue1 != null && visitedValue2 != null)
                    {
                         return new QueryNodeRangeElement(visitedValue1, visitedValue2);
                    }
               }
               return null;
          }

          /// <summary>
          /// Elements are visited for side effects, and the range itself is returned unchanged as
          /// an object. VisitInRangeExpression relies on this to keep its range.
          /// </summary>
          public virtual QueryNode VisitRangeExpression(QueryNodeRangeExpression item)
          {
               if (_visitChildrenAsDefault)
               {
                    item.Elements.ForEach(elt => elt.Accept(this));
               }
               if (_returnItemAsDefault)
               {
                    return item;
               }
               return null;
          }

          public virtual QueryNode VisitRealConstant(QueryNodeRealConstant item)
          {
               if (_returnItemAsDefault)
               {
                    return item;
               }
               return null;
          }

          /// <summary>
          /// The column label is visited, and its result is discarded.
          /// </summary>
          public virtual QueryNode VisitRetrieveItem(QueryNodeRetrieveItem item)
          {
               if (_visitChildrenAsDefault)
               {
                    if (item.ColumnLabel != null)
                    {
                         item.ColumnLabel.Accept(this);
                    }
                    if (item.InnerExpression != null)
                    {
                         var visitedItem = item.InnerExpression.Accept(this);
                         // A null result keeps the existing inner expression instead of dropping
                         // the item, so retrieve items survive a rebuild even when their
                         // expression does not.
                         if (_returnItemAsDefault && visitedItem != null)
                         {
                              item.InnerExpression = visitedItem;
                         }
                    }
               }
               if (_returnItemAsDefault)
               {
                    return item;
               }
               return null;
          }

          /// <summary>
          /// The rebuild produces a new list but fills it with whatever each item's visit returns.
          /// With the default VisitRetrieveItem, those are the original item objects, possibly with
          /// updated inner expressions.
          /// </summary>
          public virtual QueryNode VisitRetrieveList(QueryNodeRetrieveList item)
          {
               if (_visitChildrenAsDefault)
               {
                    if (_returnItemAsDefault)
                    {
                         var retrieveList = new QueryNodeRetrieveList();
                         foreach (QueryNodeRetrieveItem retrieveItem in item)
                         {
                              // The cast passes a null through, so an override returning null for
                              // an item adds a null entry.
                              retrieveList.Add ( ( QueryNodeRetrieveItem ) retrieveItem.Accept ( this ) );
                         }
                         return retrieveList;
                    }
                    foreach (QueryNodeRetrieveItem retrieveItem in item)
                         retrieveItem.Accept(this);
               }
               return null;
          }

          /// <summary>
          /// Visits in this order: retrieve list, select spec, condition, filter, partitions, then
          /// each tree item node. Results are discarded, so changes reach the query only through
          /// in-place writes in the methods below.
          /// </summary>
          public virtual QueryNode VisitRetrieveQuery(QueryNodeRetrieveQuery item)
          {
               if (_visitChildrenAsDefault)
               {
                    if (item.RetrieveList != null)
                    {
                         item.RetrieveList.Accept(this);
                    }
                    if (item.SelectSpec != null)
                    {
                         item.SelectSpec.Accept(this);
                    }
                    if (item.ConditionPart != null)
                    {
                         item.ConditionPart.Accept(this);
                    }
                    if (item.FilterPart != null)
                    {
                         item.FilterPart.Accept(this);
                    }
                    if (item.Partitions != null)
                    {
                         item.Partitions.Accept(this);
                    }
                    if ( item.TreeItemNodes != null )
                    {
                         foreach ( var treeItem in item.TreeItemNodes )
                         {
                              treeItem.Accept ( this );
                         }
                    }
               }
               return null;
          }

          /// <summary>
          /// Visits only the inner expression.
          /// </summary>
          public virtual QueryNode VisitScript(QueryNodeScript item)
          {
               if (_visitChildrenAsDefault)
               {
                    if (item.InnerExpression != null)
                    {
                         item.InnerExpression.Accept(this);
                    }
               }
               return null;
          }

          /// <summary>
          /// Only Top is visited.
          /// </summary>
          public virtual QueryNode VisitSpec(QueryNodeSpec item)
          {
               if (_visitChildrenAsDefault)
               {
                    if (item.Top != null)
                    {
                         item.Top.Accept(this);
                    }
               }
               return null;
          }

          /// <summary>
          /// Visits in this order: Table, Index, RetrieveQuery. Define and Load use a different
          /// order (Index, RetrieveQuery, Table), which matters to overrides that depend on the
          /// order of visits.
          /// </summary>
          public virtual QueryNode VisitStatementCreate(QueryNodeStatementCreate item)
          {
               if ( _visitChildrenAsDefault )
               {
                    if ( item.Table != null )
                    {
                         item.Table.Accept ( this );
                    }
                    if ( item.Index != null )
                    {
                         item.Index.Accept ( this );
                    }
                    if ( item.RetrieveQuery != null )
                    {
                         item.RetrieveQuery.Accept ( this );
                    }
               }
               return null;
          }

          /// <summary>
          /// No null check, so DeclareList must be set when child visiting is on.
          /// </summary>
          public virtual QueryNode VisitStatementDeclare(QueryNodeStatementDeclare item)
          {
               if (_visitChildrenAsDefault)
                    item.DeclareList.Accept(this);
               return null;
          }

          /// <summary>
          /// Order is Index, RetrieveQuery, Table.
          /// </summary>
          public virtual QueryNode VisitStatementDefine(QueryNodeStatementDefine item)
          {
               if (_visitChildrenAsDefault)
               {
                    if (item.Index != null)
                    {
                         item.Index.Accept(this);
                    }
                    if (item.RetrieveQuery != null)
                    {
                         item.RetrieveQuery.Accept(this);
                    }
                    if (item.Table != null)
                    {
                         item.Table.Accept(this);
                    }
               }
               return null;
          }

          /// <summary>
          /// The condition is visited before the table.
          /// </summary>
          public virtual QueryNode VisitStatementDelete(QueryNodeStatementDelete item)
          {
               if (_visitChildrenAsDefault)
               {
                    if (item.ConditionPart != null)
                    {
                         item.ConditionPart.Accept(this);
                    }
                    if (item.Table != null)
                    {
                         item.Table.Accept(this);
                    }
               }
               return null;
          }

          /// <summary>
          /// Statements are visited in list order through List.ForEach.
          /// </summary>
          public virtual QueryNode VisitStatementList(QueryNodeStatementList item)
          {
               if (_visitChildrenAsDefault)
               {
                    item.Statements.ForEach(s => s.Accept(this));
               }
               return null;
          }

          /// <summary>
          /// Same order as Define: Index, RetrieveQuery, Table.
          /// </summary>
          public virtual QueryNode VisitStatementLoad(QueryNodeStatementLoad item)
          {
               if (_visitChildrenAsDefault)
               {
                    if (item.Index != null)
                    {
                         item.Index.Accept(this);
                    }
                    if (item.RetrieveQuery != null)
                    {
                         item.RetrieveQuery.Accept(this);
                    }
                    if (item.Table != null)
                    {
                         item.Table.Accept(this);
                    }
               }
               return null;
          }

          /// <summary>
          /// Visits configurations, then pages, then the retrieve query.
          /// </summary>
          public virtual QueryNode VisitStatementRetrieve(QueryNodeStatementRetrieve item)
          {
               if (_visitChildrenAsDefault)
               {
                    if (item.Configurations != null)
                    {
                         item.Configurations.Accept(this);
                    }
                    if (item.Pages != null)
                    {
                         item.Pages.Accept(this);
                    }
                    if (item.RetrieveQuery != null)
                    {
                         item.RetrieveQuery.Accept(this);
                    }
               }
               return null;
          }

          /// <summary>
          /// Visits only the range expression.
          /// </summary>
          public virtual QueryNode VisitStatementRange(QueryNodeStatementRange item)
          {
               if (_visitChildrenAsDefault)
               {
                    if (item.RangeExpression != null)
                    {
                         item.RangeExpression.Accept(this);
                    }
               }
               return null;
          }

          /// <summary>
          /// Only the left side is visited. Right is passed into the new node as it is, without
          /// being visited, and Op is copied over.
          /// </summary>
          public virtual QueryNode VisitStringCompare(QueryNodeStringCompareExpression item)
          {
               if ( _visitChildrenAsDefault && item.Left != null )
               {
                    var visitedItem = item.Left.Accept(this);
                    // A missing Left, or one that visits to null, drops the whole comparison.
                    if (_returnItemAsDefault && visitedItem != null)
                    {
                         return new QueryNodeStringCompareExpression(visitedItem, item.Right, item.Op);
                    }
               }
               return null;
          }

          /// <summary>
          /// Leaf: returns itself when returning is on.
          /// </summary>
          public virtual QueryNode VisitStringConstant(QueryNodeStringConstant item)
          {
               if (_returnItemAsDefault)
               {
                    return item;
               }
               return null;
          }

          /// <summary>
          /// Leaf handled like the other constants: returned unchanged, never replaced here.
          /// </summary>
          public virtual QueryNode VisitReplaceableConstant(QueryNodeReplaceableConstant item)
          {
               if (_returnItemAsDefault)
               {
                    return item;
               }
               return null;
          }
          
          /// <summary>
          /// Visits in this order: TreeName, LevelAttribute, LevelFrom, LevelTo.
          /// </summary>
          public virtual QueryNode VisitTreeExpression(QueryNodeTreeExpression item)
          {
               if (_visitChildrenAsDefault)
               {
                    if (item.TreeName != null)
                    {
                         item.TreeName.Accept(this);
                    }
                    if (item.LevelAttribute != null)
                    {
                         item.LevelAttribute.Accept(this);
                    }
                    if (item.LevelFrom != null)
                    {
                         item.LevelFrom.Accept(this);
                    }
                    if (item.LevelTo != null)
                    {
                         item.LevelTo.Accept(this);
                    }
               }
               return null;
          }

          /// <summary>
          /// Visits the tree and then the tree node.
          /// </summary>
          public virtual QueryNode VisitTreeIdentifier(QueryNodeTreeIdentifier item)
          {
               if (_visitChildrenAsDefault)
               {
                    if (item.Tree != null)
                    {
                         item.Tree.Accept(this);
                    }
                    if (item.TreeNode != null)
                    {
                         item.TreeNode.Accept(this);
                    }
               }
               return null;
          }

          /// <summary>
          /// Visits only the path id.
          /// </summary>
          public virtual QueryNode VisitTreeItem(QueryNodeTreeItem item)
          {
               if (_visitChildrenAsDefault && item.TreePathId != null)
               {
                    item.TreePathId.Accept(this);
               }
               return null;
          }

          /// <summary>
          /// Visits only the condition.
          /// </summary>
          public virtual QueryNode VisitTreeItemNode(QueryNodeTreeItemNode item)
          {
               if ( _visitChildrenAsDefault && item.Condition != null )
               {
                    item.Condition.Accept ( this );
               }
               return null;
          }

          /// <summary>
          /// Rebuilt only when the inner expression survives. Operator is copied over.
          /// </summary>
          public virtual QueryNode VisitUnaryExpression(QueryNodeUnaryExpression item)
          {
               if (_visitChildrenAsDefault)
               {
                    if (item.InnerExpression != null)
                    {
                         var visitedItem = item.InnerExpression.Accept(this);
                         if (_returnItemAsDefault && visitedItem != null)
                         {
                              return new QueryNodeUnaryExpression(visitedItem, item.Operator);
                         }
                    }
               }
               return null;
          }

          /// <summary>
          /// When and Then are both required for a rebuild. VisitCaseExpression filters out a pair
          /// that returns null here.
          /// </summary>
          public virtual QueryNode VisitWhenThenExpression(QueryNodeWhenThenExpression item)
          {
              if (_visitChildrenAsDefault)
              {
                  QueryNodePredicateExpression visitedWhen = null;
                  QueryNode visitedThen = null;
                  if (item.When != null)
                  {
                      // The visited When must be a predicate expression or null, otherwise this
                      // cast throws.
                      visitedWhen = (QueryNodePredicateExpression)item.When.Accept(this);
                  }
                  if (item.Then != null)
                  {
                      visitedThen = item.Then.Accept(this);
                  }
                  if (_returnItemAsDefault && visitedWhen != null && visitedThen != null)
                  {
                      return new QueryNodeWhenThenExpression(visitedWhen, visitedThen);
                  }
              }
              return null;
          }

          /// <summary>
          /// The new collection is created as soon as returning is on, before any child is visited.
          /// With (false, true), the result is an empty collection rather than null.
          /// </summary>
          public virtual QueryNode VisitParameterCollection ( QueryNodeParameterCollection item )
          {
               QueryNodeParameterCollection newParameterCollection = null;
               if (_returnItemAsDefault)
               {
                    newParameterCollection = new QueryNodeParameterCollection();
               }
               if ( _visitChildrenAsDefault )
               {
                    foreach ( QueryNodeParameter parameContainer in item )
                    {
                         var newParamContainer = parameContainer.Accept ( this );
                         if ( newParameterCollection != null )
                         {
                              // Each visited parameter is added even when it is null, so an
                              // override returning null for a parameter leaves a null entry.
                              newParameterCollection.Add(( QueryNodeParameter  ) newParamContainer );
                         }
                    }
               }
               return newParameterCollection;
          }

          /// <summary>
          /// No null checks, so ParameterName and ParameterValue must both be set when child
          /// visiting is on.
          /// </summary>
          public virtual QueryNode VisitParameter ( QueryNodeParameter item )
          {
               if ( _visitChildrenAsDefault )
               {
                    // Results of the wrong type become null through as, and the new parameter is
                    // built even if the name, the value or both end up null.
                    var newName = item.ParameterName.Accept ( this ) as QueryNodeDimensionAttribute;
                    var newValue = item.ParameterValue.Accept ( this ) as QueryNodeLeaf;
                    if ( _returnItemAsDefault )
                    {
                         return new QueryNodeParameter { ParameterName = newName, ParameterValue = newValue };
                    }
               }
               return null;
          }

          #endregion
     }
}
