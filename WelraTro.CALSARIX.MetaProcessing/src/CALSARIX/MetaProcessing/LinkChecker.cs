/*
 * Checks a meta Link by parsing its formula into a QueryNodeLink and finding the dimensions and
 * attributes it names in the link's model. The results are written back onto the Link, and each
 * problem is recorded as a ModelObjectMessage. CheckLink drives this: it calls ParseLink, keeps
 * the parsed node in a field, and judges success by whether it added any messages. AnalyzeLink
 * uses that field right after CheckLink succeeds, turning the node into a LinkConditionList
 * through ConditionPartVisitor. GetQueryNodeLinks and ConvertLinkType build parsed links for
 * multi-links and swap the join direction for reversed links.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelraTro.Framework.Meta;
using WelraTro.Framework.Meta.LinkAnalyzer;
using WelraTro.CALSARIX.Rql.Parser;
using WelraTro.CALSARIX.Shared;
using WelraTro.CALSARIX.Shared.Tree;
using WelraTro.Toolkit;

namespace WelraTro.CALSARIX.MetaProcessing
{
    internal class LinkChecker
    {
        /// <summary>
        /// Collects messages from every call on this instance and is never cleared here, so the
        /// methods compare counts against a snapshot rather than against zero.
        /// </summary>
        private readonly List<ModelObjectMessage> _messages;
        private readonly MetaModel _model;
        private readonly INodeAttributeBuilder _attributeNodeBuilder;
        private readonly IStringReplacer _replacer;
        /// <summary>
        /// Set by CheckLink from ParseLink and read by AnalyzeLink; each CheckLink call overwrites
        /// it.
        /// </summary>
        private QueryNodeLink _queryNodeLink;

        internal LinkChecker(INodeAttributeBuilder nodeAttributeBuilder, MetaModel model, IStringReplacer replacer)
        {
            _attributeNodeBuilder = nodeAttributeBuilder;
            _model = model;
            _replacer = replacer;
            _messages = new List<ModelObjectMessage>();
        }

        internal IEnumerable<ModelObjectMessage> Messages
        {
            get { return _messages; }
        }

        internal LinkConditionList AnalyzeLink(Link lnk, bool getConstantConditions = false)
        {
            // only check one side of template
            if (lnk.IsTemplate) return new LinkConditionList();

            // A failed check gives an empty list rather than a partial one. On success, the
            // conditions come from the node that CheckLink has just stored.
            if (!CheckLink(lnk))
                return new LinkConditionList();
            return GetConditionList(_queryNodeLink, lnk.Model);
        }

        /// <summary>
        /// Checks the specified link and sets up related objects. Returns true if all went well.
        /// </summary>
        internal bool CheckLink(Link metaLink)
        {
            // A null link, or a link without a from dimension, fails without recording any
            // message.
            if (metaLink == null || metaLink.FromDimension == null)
            {
                return false;
            }

            if (metaLink.IsTemplate)
            {
                return true;
            }
            if (!metaLink.FromDimension.IsValidOrNotChecked)
            {
                metaLink.SetError(ErrorType.MissingLinkFrom, null);
                _messages.Add(
                    new ModelObjectMessage("The meta dimension '{Dimension}' is missing in link formula '{Formula}'.")
                    {
                        Dimension = metaLink.FromDimension.Name,
                        Formula = metaLink.Formula
                    });
                return false;
            }

            var messageCount = _messages.Count;
            // ParseLink reads metaLink.FromName, so the from side used below is the name already
            // stored on the link, not one taken from the formula. ParseLink also throws if the
            // formula does not parse to a predicate.
            _queryNodeLink = ParseLink(metaLink, false, null);
            if (_queryNodeLink == null)
                return false;

            var visitor = new DimensionVisitor();
            var dimNames = visitor.GetUniqueDimensionNames(_queryNodeLink.LinkConditionTree).ToArray();
            // Because && binds tighter than ||, this fires when the formula does not name exactly
            // two dimensions, or when neither of the first two names is the from dimension. With
            // two or more names the method goes on after the message, so the link still gets
            // filled in but the result is false. With fewer names it stops here, before
            // dimNames[1] is read.
            if (dimNames.Length != 2 ||
                dimNames[0] != _queryNodeLink.FromDimensionName && dimNames[1] != _queryNodeLink.FromDimensionName)
            {
                _messages.Add(
                    new ModelObjectMessage(
                        "The link formula '{Formula}' does not have exactly two valid dimensions.")
                    {
                        Formula = metaLink.Formula
                    });
                if (dimNames.Length < 2)
                    return false;
            }
            // Example: the names [Customer, Order] with from dimension Order give Customer. If
            // neither name matches, the first name is taken.
            _queryNodeLink.ToDimensionName = dimNames[0] == _queryNodeLink.FromDimensionName ? dimNames[1] : dimNames[0];

            var uniqueDimAttributes = visitor.GetUniqueDimensionAttributes(_queryNodeLink.LinkConditionTree);
            var fromDimAttributes = new List<QueryNodeDimensionAttribute>();
            var toDimAttributes = new List<QueryNodeDimensionAttribute>();
            // Every attribute whose dimension is not the from dimension goes to the to side,
            // including the attributes of a third dimension.
            foreach (var da in uniqueDimAttributes)
            {
                if (((QueryNodeLeaf) da.Dimension).Value == _queryNodeLink.FromDimensionName)
                {
                    fromDimAttributes.Add(da);
                }
                else
                {
                    toDimAttributes.Add(da);
                }
            }

            _queryNodeLink.FromDimensionAttributes = fromDimAttributes;
            _queryNodeLink.ToDimensionAttributes = toDimAttributes;

            metaLink.FromName = _queryNodeLink.FromDimensionName;
            // A missing dimension only records a message here, without SetError, and leaves the
            // property null. The false result comes from the message count.
            metaLink.FromDimension = metaLink.Model.FindDimension(_queryNodeLink.FromDimensionName);
            if (metaLink.FromDimension == null)
            {
                _messages.Add(
                    new ModelObjectMessage(
                        "The meta dimension '{Dimension}' is missing in link formula '{Formula}'.")
                    {
                        Dimension = _queryNodeLink.FromDimensionName,
                        Formula = metaLink.Formula
                    });
            }
            metaLink.ToName = _queryNodeLink.ToDimensionName;
            metaLink.ToDimensionName = _queryNodeLink.ToDimensionName;
            metaLink.ToDimension = metaLink.Model.FindDimension(metaLink.ToDimensionName);
            if (metaLink.ToDimension == null)
            {
                _messages.Add(
                    new ModelObjectMessage(
                        "The meta dimension '{Dimension}' is missing in link formula '{Formula}'.")
                    {
                        Dimension = _queryNodeLink.ToDimensionName,
                        Formula = metaLink.Formula
                    });
            }

            // An attribute that is not found is reported and flagged on the link but kept out of
            // the list. FromAttributeNames therefore joins only the names that were found, e.g.
            // 'Id,Code'.
            metaLink.FromAttributes = new DimensionAttributeList();
            foreach (QueryNodeDimensionAttribute fromDim in _queryNodeLink.FromDimensionAttributes)
            {
                var attr = metaLink.Model.FindAttribute(((QueryNodeLeaf) fromDim.Dimension).Value,
                    ((QueryNodeLeaf) fromDim.Attribute).Value);
                if (attr == null)
                {
                    _messages.Add(
                        new ModelObjectMessage(
                            "The meta attribute '{Dimension}.{Attribute}' is missing in link formula '{Formula}'.")
                        {
                            Dimension = ((QueryNodeLeaf) fromDim.Dimension).Value,
                            Attribute = ((QueryNodeLeaf) fromDim.Attribute).Value,
                            Formula = metaLink.Formula
                        });
                    metaLink.SetError(ErrorType.MissingLinkFromAttributes, new[]{fromDim.FullName});
                }
                else
                {
                    metaLink.FromAttributes.Add(attr);
                }
            }
            metaLink.FromAttributeNames = string.Join(",", metaLink.FromAttributes.Select(a => a.Name));

            metaLink.ToAttributes = new DimensionAttributeList();
            foreach (QueryNodeDimensionAttribute toDim in _queryNodeLink.ToDimensionAttributes)
            {
                var attr = metaLink.Model.FindAttribute(((QueryNodeLeaf) toDim.Dimension).Value,
                    ((QueryNodeLeaf) toDim.Attribute).Value);
                if (attr == null)
                {
                    _messages.Add(
                        new ModelObjectMessage(
                            "The meta attribute '{Dimension}.{Attribute}' is missing in link formula '{Formula}'.")
                        {
                            Dimension = ((QueryNodeLeaf) toDim.Dimension).Value,
                            Attribute = ((QueryNodeLeaf) toDim.Attribute).Value,
                            Formula = metaLink.Formula
                        });
                    metaLink.SetError(ErrorType.MissingLinkToAttributes, new[]{toDim.FullName});
                }
                else
                {
                    metaLink.ToAttributes.Add(attr);
                }
            }
            metaLink.ToAttributeNames = string.Join(",", metaLink.ToAttributes.Select(a => a.Name));

            // Only messages recorded by this call make this link fail and skip SetValid; earlier
            // ones stay in _messages.
            var isOk = _messages.Count == messageCount;

            if (isOk)
            {
                // ToDimension is non-null here, because a failed lookup would have added a message
                // and made isOk false.
                metaLink.SetValid(); // basic structure ok!
                // may be there twice if both sides are used to setup it up --> TryToAdd
                metaLink.ToDimension.ReverseLinks.TryToAdd(metaLink);
                metaLink.SetForeignKey();
            }

            return isOk;
        }

        internal Shared.LinkType ConvertLinkType(Framework.Meta.LinkType linkType, bool reverse)
        {
            // The cast maps by numeric value, so it relies on both LinkType enums sharing their
            // values. Example: LeftOuterJoin with reverse true becomes RightOuterJoin. Any other
            // value passes through unchanged.
            var lt = (Shared.LinkType)linkType;
            if (reverse && lt == Shared.LinkType.LeftOuterJoin)
            {
                return Shared.LinkType.RightOuterJoin;
            }
            else if (reverse && lt == Shared.LinkType.RightOuterJoin)
            {
                return Shared.LinkType.LeftOuterJoin;
            }
            return lt;
        }

        /// <summary>
        /// Parses up to three component links in the order 1, 2, 3. Each uses its own reverse flag
        /// and the multi-link's shared function definition name, and absent links are skipped.
        /// </summary>
        internal IEnumerable<QueryNodeLink> GetQueryNodeLinks(MultiLink mlink)
        {
            var results = new List<QueryNodeLink>();

            if (mlink.Link1 != null)
            {
                results.Add(ParseLink(mlink.Link1, mlink.Link1Reverse, mlink.FunctionDefinitionName));
            }
            if (mlink.Link2 != null)
            {
                results.Add(ParseLink(mlink.Link2, mlink.Link2Reverse, mlink.FunctionDefinitionName));
            }
            if (mlink.Link3 != null)
            {
                results.Add(ParseLink(mlink.Link3, mlink.Link3Reverse, mlink.FunctionDefinitionName));
            }
            return results;
        }

        internal QueryNodeLink ParseLink(Link metaLink, bool reverse, string funcDef, QueryNodeLinkQualified fromLink = null, QueryNodeLinkQualified toLink = null)
        {
            // Taken so that the check below sees only the messages added during this parse.
            var messageCount = _messages.Count;
            var replacedFormula = _replacer.Replace(metaLink.Formula);
            var parser = new RqlParser();
            // The parser gets the to dimension's name for left outer joins and the from
            // dimension's name otherwise, so that dimension object must already be set on the
            // link.
            var tree = parser.GetQueryTree(replacedFormula, _attributeNodeBuilder,
                metaLink.LinkType == Framework.Meta.LinkType.LeftOuterJoin ? metaLink.ToDimension.Name : metaLink.FromDimension.Name);
            // A tree whose root's inner expression is not a predicate is rejected by throwing, not
            // by recording a message.
            if (tree == null || tree.Root == null || tree.Root.InnerExpression == null ||
                !(tree.Root.InnerExpression is QueryNodePredicateExpression))
            {
                throw new CalsarixBadLinkFormulaException(metaLink.Name, metaLink.Formula);
            }

            var root = tree.Root.InnerExpression;
            // Because && binds tighter than ||, nodes are rewritten either for a function
            // definition on a link to the model's period dimension, or whenever a qualified from
            // or to link is given.
            if (!string.IsNullOrWhiteSpace(funcDef) && metaLink.ToName == metaLink.Model.PeriodDimension.Name ||
                fromLink != null || toLink != null)
            {
                var visitor = new LinkAttributeNodeReplacerVisitor(_attributeNodeBuilder, _model, metaLink, funcDef, fromLink, toLink);
                 root = root.Accept(visitor);
            }

            // A message recorded while parsing this link makes parsing return null; CheckLink then
            // stops with false.
            if (_messages.Count > messageCount)
            {
                return null;
            }
            // The dimension names are copied from the link's stored names, and CheckLink later
            // replaces ToDimensionName with the one taken from the formula. The cast requires the
            // visitor to return a predicate expression.
            return new QueryNodeLink(fromLink, toLink)
                       {
                           LinkType = ConvertLinkType(metaLink.LinkType, reverse),
                           LinkConditionTree = (QueryNodePredicateExpression)root,
                           FromDimensionName = metaLink.FromName,
                           ToDimensionName = metaLink.ToName,
                           ToFunctionDefinition = funcDef
                       };
        }

        private LinkConditionList GetConditionList(QueryNodeLink link, MetaModel model)
        {
            // A new visitor is created for each call, so no condition state carries over between
            // links.
            var parts = new ConditionPartVisitor().GetConditionParts(link, model);

            var pars = new LinkConditionList();
            pars.AddRange(parts);
            return pars;
        }
    }
}
