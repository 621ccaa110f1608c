/*
 * Turns a parsed query tree back into RQL text by walking it as a visitor and appending each
 * node's text to one shared StringBuilder. GetRql resets the builder and lets the root node
 * dispatch into the matching Visit method. Each Visit method writes its own tokens and calls
 * Accept on child nodes, so the output order is the order of those calls. Some overrides write
 * only a leading space and hand the node on to the base visitor for its children. An indentation
 * counter kept across calls shapes nested AND/OR groups.
 */
using WelraTro.CALSARIX.Shared;
using WelraTro.CALSARIX.Shared.Tree;
using System;
using System.Linq;
using System.Text;

namespace WelraTro.CALSARIX.Rql.RqlGenerator
{
    public class RqlVisitor : DefaultQueryVisitor
    {
        /// <summary>
        /// Single space placed between tokens; many methods also start with it, so the output can
        /// hold doubled spaces, which the text keeps as written.
        /// </summary>
        private const string _Separator = " ";
        /// <summary>
        /// Created only in GetRql; every Visit method appends to it, so they rely on GetRql having
        /// run first.
        /// </summary>
        private StringBuilder _sb;
        private readonly string _newLine = Environment.NewLine;
        /// <summary>
        /// Number of spaces put before each operand of an AND/OR group; it is raised before each
        /// operand and lowered after, so a finished group leaves it unchanged.
        /// </summary>
        private int _indent = 1;

        /// <summary>
        /// A fresh builder per call means text from an earlier call never leaks into the next
        /// result.
        /// </summary>
        public string GetRql(QueryNode node)
        {
            _sb = new StringBuilder();
            node.Accept(this);
            return _sb.ToString();
        }

        /// <summary>
        /// Writes the enum member name of the aggregation, then the inner expression in
        /// parentheses, with ", ALL" added before the closing parenthesis when AllValues is set; a
        /// member named Sum over x would give " Sum(x, ALL)".
        /// </summary>
        public override QueryNode VisitAggregation(QueryNodeAggregation item)
        {
            _sb.Append(_Separator);
            _sb.Append(Enum.GetName(typeof(AggregationType), item.Aggregation));
            _sb.Append(RqlKeywords.Lparen);
            item.InnerExpression.Accept(this);

            if (item.AllValues)
            {
                _sb.Append(RqlKeywords.Comma);
                _sb.Append(_Separator);
                _sb.Append(RqlKeywords.All);
            }

            _sb.Append(RqlKeywords.Rparen);
            return null;
        }

        /// <summary>
        /// Trace with _indent at 1: "(" and a newline, two spaces and the left side, " OR" and a
        /// newline, two spaces and the right side, a newline, one space and ")". Children are
        /// visited while _indent is 2, so a nested group is indented one space deeper.
        /// </summary>
        public override QueryNode VisitAndOrExpression(QueryNodeAndOrExpression item)
        {
            _sb.Append(RqlKeywords.Lparen);
            _sb.Append(_newLine);

            _sb.Append(new string(' ', ++_indent));
            item.Left.Accept(this);

            _indent--;

            _sb.Append(_Separator);
            _sb.Append(item.Op);
            _sb.Append(_newLine);

            _sb.Append(new string(' ', ++_indent));
            item.Right.Accept(this);

            _indent--;

            _sb.Append(_newLine);
            _sb.Append(new string(' ', _indent));

            _sb.Append(RqlKeywords.Rparen);

            return null;
        }

        /// <summary>
        /// Writes the link chain first when one exists, then the dimension attribute, then the
        /// function name in parentheses when set, e.g. "D.A(f)".
        /// </summary>
        public override QueryNode VisitAttribute(QueryNodeAttribute item)
        {
            if (item.LinkChain != null)
                item.LinkChain.Accept(this);

            item.DimensionAttribute.Accept(this);

            if (item.FunctionDefinitionName != null)
            {
                _sb.Append(RqlKeywords.Lparen);
                _sb.Append(item.FunctionDefinitionName);
                _sb.Append(RqlKeywords.Rparen);
            }

            return null;
        }

        /// <summary>
        /// The source name is written with a leading space so it does not run into the token before
        /// it.
        /// </summary>
        public override QueryNode VisitAttributeQualified(QueryNodeDimensionAttribute item)
        {
            _sb.Append(_Separator + item.SourceName);
            return null;
        }

        /// <summary>
        /// Produces "x BETWEEN a AND b", with " NOT" put right after the tested expression when Not
        /// is set.
        /// </summary>
        public override QueryNode VisitBetweenExpression(QueryNodeBetweenExpression item)
        {
            item.InnerExpression.Accept(this);
            if (item.Not)
                _sb.Append(_Separator + RqlKeywords.Not);
            _sb.Append(_Separator + RqlKeywords.Between + _Separator);
            item.Lower.Accept(this);
            _sb.Append(_Separator + RqlKeywords.And + _Separator);
            item.Upper.Accept(this);
            return null;
        }

        /// <summary>
        /// Always wraps the pair in parentheses, so "(a + b)" keeps its grouping whatever operators
        /// surround it in the output.
        /// </summary>
        public override QueryNode VisitBinaryExpression(QueryNodeBinaryExpression item)
        {
            _sb.Append(RqlKeywords.Lparen);
            item.Left.Accept(this);
            _sb.Append(_Separator);
            _sb.Append(item.Op);
            _sb.Append(_Separator);
            item.Right.Accept(this);
            _sb.Append(RqlKeywords.Rparen);
            return null;
        }

        /// <summary>
        /// Writes CASE and a newline, then each WHEN/THEN pair, which ends its own line, then an
        /// optional ELSE part, and closes with END on its own line followed by a newline.
        /// </summary>
        public override QueryNode VisitCaseExpression(QueryNodeCaseExpression item)
        {
            _sb.Append(RqlKeywords.Case);
            _sb.Append(_newLine);

            item.WhenThenExpressions.ForEach(wte => wte.Accept(this));

            if (item.ElseExpression != null)
            {
                _sb.Append(RqlKeywords.Else);
                _sb.Append(_Separator);

                item.ElseExpression.Accept(this);
            }

            _sb.Append(_newLine);
            _sb.Append(RqlKeywords.End);
            _sb.Append(_newLine);

            return null;
        }

        /// <summary>
        /// A leading space is added so the comparison does not join the preceding token; operator
        /// and operands are then separated by single spaces.
        /// </summary>
        public override QueryNode VisitCompareExpression(QueryNodeCompareExpression item)
        {
            _sb.Append(_Separator);
            item.Left.Accept(this);
            _sb.Append(_Separator);
            _sb.Append(item.Op);
            _sb.Append(_Separator);
            item.Right.Accept(this);

            return null;
        }

        /// <summary>
        /// The WITH header is written only when the collection holds at least one entry; the base
        /// visitor then walks the entries.
        /// </summary>
        public override QueryNode VisitConfigurationCollection(QueryNodeConfigurationCollection item)
        {
            if (item.Any())
            {
                _sb.Append(_newLine);
                _sb.Append(RqlKeywords.With);
                _sb.Append(_newLine);
            }
            return base.VisitConfigurationCollection(item);
        }

        /// <summary>
        /// Writes CONSOLIDATION, the design and runtime dimension names and all parameters joined
        /// by single spaces, ending the line.
        /// </summary>
        public override QueryNode VisitConsolidation(QueryNodeConsolidation item)
        {
            _sb.Append(RqlKeywords.Consolidation);
            _sb.Append(_Separator);
            _sb.Append(item.DesignDimension.SourceValue);
            _sb.Append(_Separator);
            _sb.Append(item.RuntimeDimension.SourceValue);
            _sb.Append(_Separator);
            _sb.Append(string.Join(_Separator, item.Parameters.ToArray()));
            _sb.Append(_newLine);
            return null;
        }

        /// <summary>
        /// Writes the declared type and the variable name; a value is attached with "=" and no
        /// surrounding spaces, giving e.g. " T name=5".
        /// </summary>
        public override QueryNode VisitDeclare(QueryNodeDeclare item)
        {
            _sb.Append(_Separator);
            _sb.Append(item.DeclareType);
            _sb.Append(_Separator);
            item.VariableName.Accept(this);
            if (item.HasValue)
            {
                _sb.Append(RqlKeywords.Eq);
                item.VariableValue.Accept(this);
            }
            return null;
        }

        /// <summary>
        /// Declarations are joined by a bare comma, with no space after it, unlike the identifier
        /// and range lists.
        /// </summary>
        public override QueryNode VisitDeclareList(QueryNodeDeclareList item)
        {
            var first = true;
            _sb.Append(_Separator);
            foreach (var declare in item.DeclareList)
            {
                if (!first)
                {
                    _sb.Append(RqlKeywords.Comma);
                }
                first = false;
                declare.Accept(this);
            }
            return null;
        }

        /// <summary>
        /// Writes dimension and attribute joined by a dot, e.g. "D.A".
        /// </summary>
        public override QueryNode VisitDimensionAttribute(QueryNodeDimensionAttribute item)
        {
            item.Dimension.Accept(this);
            _sb.Append(RqlKeywords.Dot);
            item.Attribute.Accept(this);
            return null;
        }

        /// <summary>
        /// Writes FACTSET_GROUP, then the master name after a second space, the detail name after
        /// ", ", and the function name when present, each only if non-empty. Then comes an
        /// "Attributes: " line, every link (each starting on its own line) and an optional
        /// CONDITION block.
        /// </summary>
        public override QueryNode VisitFactsetGroup(QueryNodeFactsetGroup item)
        {
            _sb.Append(_newLine);
            _sb.Append("FACTSET_GROUP");
            _sb.Append(_Separator);
            if (!string.IsNullOrEmpty(item.MasterFactsetName))
            {
                _sb.Append(_Separator);
                _sb.Append(item.MasterFactsetName);
            }
            if (!string.IsNullOrEmpty(item.DetailFactsetName))
            {
                _sb.Append(RqlKeywords.Comma);
                _sb.Append(_Separator);
                _sb.Append(item.DetailFactsetName);
            }
            if (!string.IsNullOrEmpty(item.FunctionDefinitionName))
            {
                _sb.Append(_Separator);
                _sb.Append(item.FunctionDefinitionName);
            }
            _sb.Append(_newLine);

            _sb.Append("Attributes: ");
            item.AttributeNodes.Accept(this);

            if (item.Links != null)
            {
                foreach (var link in item.Links)
                {
                    link.Accept(this);
                }
            }

            if (item.ConditionPart != null)
            {
                _sb.Append(_newLine);
                _sb.Append(RqlKeywords.Condition);
                _sb.Append(_newLine);
                item.ConditionPart.Accept(this);
            }

            _sb.Append(_newLine);
            return null;
        }

        /// <summary>
        /// Writes "id: expression" and ends the line, so the items of a list stack one per line.
        /// </summary>
        public override QueryNode VisitFactsetGroupItem(QueryNodeFactsetGroupItem item)
        {
            _sb.Append(item.Id);
            _sb.Append(RqlKeywords.Colon);
            _sb.Append(_Separator);
            item.InnerExpression.Accept(this);
            _sb.Append(_newLine);
            return null;
        }

        /// <summary>
        /// The value is written here, then the base visitor is still called, so any children it
        /// visits add their text after it.
        /// </summary>
        public override QueryNode VisitFunctionDefinitionName(QueryNodeFunctionDefinitionName item)
        {
            _sb.Append(item.Value);
            return base.VisitFunctionDefinitionName(item);
        }

        public override QueryNode VisitIdentifier(QueryNodeIdentifier item)
        {
            _sb.Append(item.SourceValue);
            return null;
        }

        /// <summary>
        /// Names are joined by ", "; an empty list writes nothing.
        /// </summary>
        public override QueryNode VisitIdentifierList(QueryNodeIdentifierList item)
        {
            var first = true;
            foreach (var objectName in item.ObjectNames)
            {
                if (!first)
                {
                    _sb.Append(RqlKeywords.Comma);
                    _sb.Append(_Separator);
                }
                first = false;
                objectName.Accept(this);
            }

            return null;
        }

        /// <summary>
        /// Writes the fixed INDEX keyword with spaces on both sides and does not look at the node's
        /// contents.
        /// </summary>
        public override QueryNode VisitIndex(QueryNodeIndex item)
        {
            _sb.Append($" {RqlKeywords.Index} ");
            return null;
        }

        /// <summary>
        /// Produces " NOT x IN(...)"; when Range is null the parentheses are still written, giving
        /// "IN()".
        /// </summary>
        public override QueryNode VisitInRangeExpression(QueryNodeInRangeExpression item)
        {
            _sb.Append(_Separator);
            if (item.Not)
            {
                _sb.Append(RqlKeywords.Not);
                _sb.Append(_Separator);
            }

            item.Expression.Accept(this);

            _sb.Append(_Separator);
            _sb.Append(RqlKeywords.In);
            _sb.Append(RqlKeywords.Lparen);
            item.Range?.Accept(this);
            _sb.Append(RqlKeywords.Rparen);
            return null;
        }

        /// <summary>
        /// Elements are joined by ", "; each one may itself be a single value or a "from:to" pair.
        /// </summary>
        public override QueryNode VisitRangeExpression(QueryNodeRangeExpression item)
        {
            var first = true;
            foreach (var element in item.Elements)
            {
                if (!first)
                {
                    _sb.Append(RqlKeywords.Comma);
                    _sb.Append(_Separator);
                }
                first = false;
                element.Accept(this);
            }

            return null;
        }

        public override QueryNode VisitIntegerConstant(QueryNodeIntegerConstant item)
        {
            _sb.Append(item.SourceValue);
            return null;
        }

        public override QueryNode VisitBooleanConstant(QueryNodeBooleanConstant item)
        {
            _sb.Append(item.SourceValue);
            return null;
        }

        /// <summary>
        /// The tested expression is always parenthesised, giving "(x) IS NULL" or "(x) IS NOT
        /// NULL".
        /// </summary>
        public override QueryNode VisitIsNullExpression(QueryNodeIsNullExpression item)
        {
            _sb.Append(RqlKeywords.Lparen);
            item.InnerExpression.Accept(this);
            _sb.Append(RqlKeywords.Rparen);
            _sb.Append(_Separator);
            _sb.Append(RqlKeywords.Is);
            if (item.Not)
            {
                _sb.Append(_Separator);
                _sb.Append(RqlKeywords.Not);
            }
            _sb.Append(_Separator);
            _sb.Append(RqlKeywords.Null);
            return null;
        }

        /// <summary>
        /// Writes the parenthesised expression followed directly by "=*", with no spaces between.
        /// </summary>
        public override QueryNode VisitIsTrueExpression(QueryNodeIsTrueExpression item)
        {
            _sb.Append(RqlKeywords.Lparen);
            item.InnerExpression.Accept(this);
            _sb.Append(RqlKeywords.Rparen);
            _sb.Append(RqlKeywords.Eq);
            _sb.Append(RqlKeywords.Times);
            return null;
        }

        /// <summary>
        /// Writes " KPI(name)" using the node's source name verbatim.
        /// </summary>
        public override QueryNode VisitKpiIdentifier(QueryNodeKpiIdentifier item)
        {
            _sb.Append(_Separator);
            _sb.Append(RqlKeywords.Kpi);
            _sb.Append(RqlKeywords.Lparen);
            _sb.Append(item.SourceName);
            _sb.Append(RqlKeywords.Rparen);

            return null;
        }

        /// <summary>
        /// Writes " ," and then the level: "*" for All, the number for Absolute, "+n" for Plus and
        /// "-n" for Minus. A level type not listed adds nothing after the comma.
        /// </summary>
        public override QueryNode VisitLevel(QueryNodeLevel item)
        {
            _sb.Append(_Separator);
            _sb.Append(RqlKeywords.Comma);
            switch (item.LevelType)
            {
                case LevelType.All:
                    _sb.Append(RqlKeywords.Times);
                    break;

                case LevelType.Absolute:
                    _sb.Append(item.Level);
                    break;

                case LevelType.Plus:
                    _sb.Append(RqlKeywords.Plus);
                    _sb.Append(item.Level);
                    break;

                case LevelType.Minus:
                    _sb.Append(RqlKeywords.Minus);
                    _sb.Append(item.Level);
                    break;
            }

            return null;
        }

        /// <summary>
        /// Writes a new "LINK" line: source dimension, its link chain and function, "-&gt;", target
        /// dimension, its link chain and function, then the link type after a space, followed by
        /// the condition tree.
        /// </summary>
        public override QueryNode VisitLink(QueryNodeLink item)
        {
            _sb.Append(Environment.NewLine);
            _sb.Append("LINK");
            _sb.Append(_Separator);
            _sb.Append(item.FromDimensionName);
            if (item.FromLinkChain != null)
                item.FromLinkChain.Accept(this);
            if (!string.IsNullOrEmpty(item.FromFunctionDefinition))
            {
                _sb.Append(RqlKeywords.Lparen);
                _sb.Append(item.FromFunctionDefinition);
                _sb.Append(RqlKeywords.Rparen);
            }
            _sb.Append(RqlKeywords.Minusgt);
            _sb.Append(item.ToDimensionName);
            if (item.ToLinkChain != null)
                item.ToLinkChain.Accept(this);
            if (!string.IsNullOrEmpty(item.ToFunctionDefinition))
            {
                _sb.Append(RqlKeywords.Lparen);
                _sb.Append(item.ToFunctionDefinition);
                _sb.Append(RqlKeywords.Rparen);
            }
            _sb.Append(_Separator);
            _sb.Append(item.LinkType);
            item.LinkConditionTree.Accept(this);

            return null;
        }

        /// <summary>
        /// Writes a leading space, each link in order, then a colon; with two qualified links a and
        /// b this gives "  -&gt;a -&gt;b:".
        /// </summary>
        public override QueryNode VisitLinkChain(QueryNodeLinkChain item)
        {
            _sb.Append(_Separator);

            foreach (var link in item.Links)
            {
                link.Accept(this);
            }
            _sb.Append(RqlKeywords.Colon);
            return null;
        }

        /// <summary>
        /// Produces " -&gt;name", the step form used inside link chains.
        /// </summary>
        public override QueryNode VisitLinkQualified(QueryNodeLinkQualified item)
        {
            _sb.Append(_Separator);
            _sb.Append(RqlKeywords.Minusgt);
            _sb.Append(item.SourceName);

            return null;
        }

        /// <summary>
        /// A negated AND/OR group gets an extra pair of parentheses around the parentheses that the
        /// group writes itself. Without Not set, only the inner expression is written, so the node
        /// adds no text.
        /// </summary>
        public override QueryNode VisitNotExpression(QueryNodeNotExpression item)
        {
            if (item.Not)
            {
                _sb.Append(_Separator);
                _sb.Append(RqlKeywords.Not);
                _sb.Append(_Separator);
                if (item.InnerExpression is QueryNodeAndOrExpression)
                {
                    _sb.Append(RqlKeywords.Lparen);
                    item.InnerExpression.Accept(this);
                    _sb.Append(RqlKeywords.Rparen);
                    return null;
                }
            }
            item.InnerExpression.Accept(this);
            return null;
        }

        public override QueryNode VisitNull(QueryNodeNull item)
        {
            _sb.Append(RqlKeywords.Null);
            return null;
        }

        public override QueryNode VisitObjectQualified(QueryNodeObjectQualified item)
        {
            _sb.Append(_Separator + item.SourceName);
            return null;
        }

        /// <summary>
        /// With no start value nothing is written here and the base visitor handles the node.
        /// Otherwise "PAGES(start,length,max)" is written, where max appears only when a length is
        /// also given.
        /// </summary>
        public override QueryNode VisitPages(QueryNodePages item)
        {
            if (item.Start == null)
            {
                base.VisitPages(item);
                return null;
            }
            _sb.Append(RqlKeywords.Pages);
            _sb.Append(RqlKeywords.Lparen);
            _sb.Append(item.Start.SourceValue);

            if (item.PageLength != null)
            {
                _sb.Append(RqlKeywords.Comma);
                _sb.Append(item.PageLength.SourceValue);
                if (item.MaxPages != null)
                {
                    _sb.Append(RqlKeywords.Comma);
                    _sb.Append(item.MaxPages.SourceValue);
                }
            }
            _sb.Append(RqlKeywords.Rparen);
            return null;
        }

        /// <summary>
        /// Writes a PARTITION header as "PARTITION p q.p", then an "Attributes: " line, then a line
        /// comparing two unique-attribute lists built by NodeAttributeVisitor. After that come the
        /// dimensions, the retrieve list, and optional CONDITION and FILTER parts, followed by each
        /// factset group.
        /// </summary>
        public override QueryNode VisitPartition(QueryNodePartition item)
        {
            _sb.Append(_newLine);
            _sb.AppendFormat("{0} {1}", RqlKeywords.Partition, item.PartitionId);
            _sb.AppendFormat(" {0}.{1}", item.QueryId, item.PartitionId);

            NodeAttributeVisitor visitor = new NodeAttributeVisitor(true);
            _sb.Append(_newLine);
            _sb.Append("Attributes: ");
            item.AttributeNodes.Accept(this);
            _sb.Append(_newLine);
            // The two lists are compared in order and by object identity, so the line reads "="
            // only when both hold the very same node instances in the same order, and "<>"
            // otherwise.
            var uniqueAttrs = visitor.GetUniqueNodeAttributes(item);
            var uniqueRefAttrs = visitor.GetReferenceUniqueNodeAttributes(item);
            _sb.AppendFormat($"UniqueAttributes {(uniqueAttrs.SequenceEqual(uniqueRefAttrs, new ReferenceComparer<QueryNodeAttribute>()) ? RqlKeywords.Eq : RqlKeywords.Ltgt)} ReferenceUniqueAttributes");

            // Dimensions are printed bracketed and comma-joined, e.g. two names a and b give
            // "DIMENSIONS  [a],[b]".
            if (item.Dimensions.Length != 0)
            {
                _sb.Append(_newLine);
                _sb.Append("DIMENSIONS ");
                _sb.Append(_Separator);
                _sb.Append("[");
                _sb.Append(string.Join("],[", item.Dimensions));
                _sb.Append("]");
            }

            item.RetrieveList.Accept(this);

            if (item.HasCondition)
            {
                _sb.Append(_newLine);
                _sb.Append(RqlKeywords.Condition);
                _sb.Append(_newLine);
                item.ConditionPart.Accept(this);
            }

            if (item.HasFilter)
            {
                _sb.Append(_newLine);
                _sb.Append(RqlKeywords.Filter);
                item.FilterPart.Accept(this);
            }
            _sb.Append(_newLine);
            if (item.FactsetGroups != null && item.FactsetGroups.Count() != 0)
            {
                foreach (var item1 in item.FactsetGroups)
                {
                    item1.Accept(this);
                }
            }

            return null;
        }

        /// <summary>
        /// Writes the single value, or "from:to" when a second value exists.
        /// </summary>
        public override QueryNode VisitRangeElementExpression(QueryNodeRangeElement item)
        {
            item.Value1.Accept(this);

            if (item.Value2 != null)
            {
                _sb.Append(RqlKeywords.Colon);
                item.Value2.Accept(this);
            }

            return null;
        }

        public override QueryNode VisitRealConstant(QueryNodeRealConstant item)
        {
            _sb.Append(item.SourceValue);
            return null;
        }

        /// <summary>
        /// Each retrieve item starts on a new line after one space. The label test reads Label,
        /// while the text written is ColumnLabel's source value, followed by ": ".
        /// </summary>
        public override QueryNode VisitRetrieveItem(QueryNodeRetrieveItem item)
        {
            _sb.Append(_newLine);
            _sb.Append(_Separator);

            if (!string.IsNullOrWhiteSpace(item.Label))
            {
                _sb.Append(item.ColumnLabel.SourceValue);
                _sb.Append(RqlKeywords.Colon);
                _sb.Append(_Separator);
            }

            item.InnerExpression.Accept(this);

            // The sort order is written through its ToString result after a space.
            if (item.HasOrder)
            {
                _sb.Append(_Separator + item.OrderBy.ToString());
            }
            return null;
        }

        /// <summary>
        /// Items are joined by ", " after a leading space; since each item opens with a newline,
        /// the comma ends the previous line.
        /// </summary>
        public override QueryNode VisitRetrieveList(QueryNodeRetrieveList item)
        {
            var first = true;
            _sb.Append(_Separator);
            foreach (var retrieve in item)
            {
                if (!first)
                {
                    _sb.Append(RqlKeywords.Comma);
                    _sb.Append(_Separator);
                }
                first = false;
                retrieve.Accept(this);
            }

            return null;
        }

        /// <summary>
        /// Writes RETRIEVE, the optional select spec, the retrieve list, then CONDITION on its own
        /// line with its tree, and FILTER followed by its tree.
        /// </summary>
        public override QueryNode VisitRetrieveQuery(QueryNodeRetrieveQuery item)
        {
            _sb.Append(RqlKeywords.Retrieve);
            _sb.Append(_Separator);
            item.SelectSpec?.Accept(this);
            item.RetrieveList.Accept(this);
            if (item.HasCondition)
            {
                _sb.Append(_newLine);
                _sb.Append(RqlKeywords.Condition);
                _sb.Append(_newLine);
                item.ConditionPart.Accept(this);
            }

            if (item.HasFilter)
            {
                _sb.Append(_newLine);
                _sb.Append(RqlKeywords.Filter);
                item.FilterPart.Accept(this);
            }

            return null;
        }

        /// <summary>
        /// DISTINCT is written when set; TOP n only when Top exists and n is zero or more, so a
        /// negative value writes no TOP clause.
        /// </summary>
        public override QueryNode VisitSpec(QueryNodeSpec item)
        {
            if (item.Distinct)
            {
                _sb.Append(_Separator);
                _sb.Append(RqlKeywords.Distinct);
            }

            if (item.Top != null && item.Top.IntValue >= 0)
            {
                _sb.Append(_Separator);
                _sb.Append(RqlKeywords.Top);
                _sb.Append(_Separator);
                _sb.Append(item.Top.IntValue);
            }

            return null;
        }

        /// <summary>
        /// Create, define, delete and load statements get only a leading space here; the base
        /// visitor produces the rest.
        /// </summary>
        public override QueryNode VisitStatementCreate(
            QueryNodeStatementCreate item)
        {
            _sb.Append(_Separator);
            return base.VisitStatementCreate(item);
        }

        public override QueryNode VisitStatementDeclare(
            QueryNodeStatementDeclare item)
        {
            _sb.Append(RqlKeywords.Declare);
            _sb.Append(_Separator);
            item.DeclareList.Accept(this);
            return null;
        }

        public override QueryNode VisitStatementDefine(
            QueryNodeStatementDefine item)
        {
            _sb.Append(_Separator);
            return base.VisitStatementDefine(item);
        }

        public override QueryNode VisitStatementDelete(
            QueryNodeStatementDelete item)
        {
            _sb.Append(_Separator);
            return base.VisitStatementDelete(item);
        }

        /// <summary>
        /// Statements are separated by newlines, with none before the first or after the last.
        /// </summary>
        public override QueryNode VisitStatementList(
            QueryNodeStatementList item)
        {
            bool first = true;
            _sb.Append(_Separator);
            item.Statements.ForEach(it =>
            {
                if (!first)
                {
                    _sb.Append(_newLine);
                }
                first = false;
                it.Accept(this);
            });
            return null;
        }

        public override QueryNode VisitStatementLoad(
            QueryNodeStatementLoad item)
        {
            _sb.Append(_Separator);
            return base.VisitStatementLoad(item);
        }

        /// <summary>
        /// Writes the left side, the operator words and the right side. Because a space follows the
        /// operator and another precedes the right side, "a BEGINS WITH  b" has two spaces before
        /// b. An operator not listed leaves "a  b".
        /// </summary>
        public override QueryNode VisitStringCompare(
            QueryNodeStringCompareExpression item)
        {
            item.Left.Accept(this);

            switch (item.Op)
            {
                case StringCompareOperator.BeginsWith:
                    _sb.Append(_Separator);
                    _sb.Append(RqlKeywords.Begins);
                    _sb.Append(_Separator);
                    _sb.Append(RqlKeywords.With);
                    _sb.Append(_Separator);
                    break;

                case StringCompareOperator.Contains:
                    _sb.Append(_Separator);
                    _sb.Append(RqlKeywords.Contains);
                    _sb.Append(_Separator);
                    break;

                case StringCompareOperator.EndsWith:
                    _sb.Append(_Separator);
                    _sb.Append(RqlKeywords.Ends);
                    _sb.Append(_Separator);
                    _sb.Append(RqlKeywords.With);
                    _sb.Append(_Separator);
                    break;

                case StringCompareOperator.Like:
                    _sb.Append(_Separator);
                    _sb.Append(RqlKeywords.Like);
                    _sb.Append(_Separator);
                    break;
            }

            _sb.Append(_Separator);
            item.Right.Accept(this);
            return null;
        }

        public override QueryNode VisitStringConstant(
            QueryNodeStringConstant item)
        {
            _sb.Append(item.SourceValue);
            return null;
        }

        /// <summary>
        /// Writes " TREE(name,from,to)", adding a comma before each level that is present; the
        /// level visit adds its own " ," as well.
        /// </summary>
        public override QueryNode VisitTreeExpression(QueryNodeTreeExpression item)
        {
            _sb.Append(_Separator);
            _sb.Append(RqlKeywords.Tree);
            _sb.Append(RqlKeywords.Lparen);
            item.TreeName.Accept(this);

            if (item.LevelFrom != null)
            {
                _sb.Append(RqlKeywords.Comma);
                item.LevelFrom.Accept(this);
            }
            if (item.LevelTo != null)
            {
                _sb.Append(RqlKeywords.Comma);
                item.LevelTo.Accept(this);
            }
            _sb.Append(RqlKeywords.Rparen);
            return null;
        }

        /// <summary>
        /// Writes the tree, then ".node" only when a tree node is given.
        /// </summary>
        public override QueryNode VisitTreeIdentifier(QueryNodeTreeIdentifier item)
        {
            item.Tree.Accept(this);
            if (item.TreeNode != null)
            {
                _sb.Append(RqlKeywords.Dot);
                item.TreeNode.Accept(this);
            }
            return null;
        }

        /// <summary>
        /// Writes " TREE(path)", adding ".Property" with the enum name unless the property is None.
        /// </summary>
        public override QueryNode VisitTreeItem(QueryNodeTreeItem item)
        {
            _sb.Append(_Separator);
            _sb.Append(RqlKeywords.Tree);
            _sb.Append(RqlKeywords.Lparen);
            item.TreePathId.Accept(this);
            _sb.Append(RqlKeywords.Rparen);
            if (item.TreeProperty != TreeNodeProperty.None)
            {
                _sb.Append(RqlKeywords.Dot);
                _sb.Append(item.TreeProperty.ToString());
            }
            return null;
        }

        /// <summary>
        /// Writes a space and the operator; the base visitor then handles the operand, so its text
        /// follows the operator.
        /// </summary>
        public override QueryNode VisitUnaryExpression(QueryNodeUnaryExpression item)
        {
            _sb.Append(_Separator);
            _sb.Append(item.Operator);
            return base.VisitUnaryExpression(item);
        }

        /// <summary>
        /// Produces "WHEN w THEN t" and ends the line, which CASE output relies on to put each pair
        /// on its own line.
        /// </summary>
        public override QueryNode VisitWhenThenExpression(QueryNodeWhenThenExpression item)
        {
            _sb.Append(RqlKeywords.When);
            _sb.Append(_Separator);
            item.When.Accept(this);
            _sb.Append(_Separator);
            _sb.Append(RqlKeywords.Then);
            _sb.Append(_Separator);
            item.Then.Accept(this);
            _sb.Append(_newLine);
            return null;
        }

        public override QueryNode VisitNotNull(QueryNodeNotNull item)
        {
            _sb.Append(item.SourceValue);
            return null;
        }
    }
}
