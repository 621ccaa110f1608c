/*
 * Works out the ordered join links a query needs so that the dimensions its attributes use are
 * connected. FindLinks takes candidate multi-links from LinkLocator and grows a connected chain
 * from them with InsertMultiLink. LinkChecker then turns each chosen link into query links,
 * preferring the explicit link chains carried by attributes, and InsertLink keeps the collection
 * ordered so each link sits beside one sharing a dimension. Links are then re-added for dimensions
 * not joined directly to the base dimension. Period attributes with a function definition also get
 * a self-join bounded by a between range.
 */
using WelraTro.Framework.Meta;
using WelraTro.CALSARIX.Shared;
using WelraTro.CALSARIX.Shared.Tree;
using WelraTro.Framework.Meta.LinkAnalyzer;
using WelraTro.Toolkit;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelraTro.CALSARIX.MetaProcessing
{
    internal class LinkFinder
    {
        private readonly INodeAttributeBuilder _attributeNodeBuilder;
        private readonly IStringReplacer _replacer;

        public LinkFinder(INodeAttributeBuilder nodeAttributeBuilder, IStringReplacer replacer)
        {
            _attributeNodeBuilder = nodeAttributeBuilder;
            _replacer = replacer;
        }

        internal QueryNodeLinkCollection FindLinks(MetaModel model, IEnumerable<QueryNodeAttribute> primaryAttributes, IEnumerable<QueryNodeAttribute> attributes)
        {
            var linkChecker = new LinkChecker(_attributeNodeBuilder, model, _replacer);

            // Only primary attributes without their own link chain count as starting dimensions
            // for the locator.
            var primaryDimensionNames = (from a in primaryAttributes
                                         where a.LinkChain == null
                                         select a.DimensionName).Distinct().ToHashSet();
            // These are the dimensions still to be reached; each accepted link removes its own
            // dimensions from this set.
            var dimensionNames = attributes.Select(attr => attr.DimensionName).Distinct().ToArray();

            var locator = new LinkLocator();
            var allLinks = locator.FindLinks(model, primaryDimensionNames, dimensionNames.ToHashSet());
            var usedLinks = new List<MultiLink>();

            // At most three passes run (tryCount 0, 1 and 2). A link that touches nothing already
            // used is skipped, and it can attach in a later pass once another link has been
            // accepted.
            int tryCount = 0;
            while (dimensionNames.Any() && allLinks.Any(lc => !lc.IsUsed) && tryCount++ < 3)
            {
                foreach (var link in allLinks.Where(lc => !lc.IsUsed))
                {
                    // The link takes the function definition of the first attribute on either end
                    // that has one, or null when none does.
                    var a = attributes.FirstOrDefault(attr => ((attr.DimensionName == link.FromDimension.Name || attr.DimensionName == link.ToDimension.Name) &&
                                                               attr.FunctionDefinitionName != null));
                    link.FunctionDefinitionName = a?.FunctionDefinitionName;

                    dimensionNames = InsertMultiLink(usedLinks, dimensionNames, link).ToArray();
                    if (dimensionNames.Any() == false)
                    {
                        break;
                    }
                }
            }

            var specifiedLinks = GetSpecifiedLinks(attributes, model);

            var links = new QueryNodeLinkCollection();

            foreach (var mlink in usedLinks)
            {
                // A chain applies when it ends at the link's target or spans the same two
                // dimensions in reverse. Example: a chain from A to B matches link B→A, and also
                // any link ending at B.
                var chains = (from sl in specifiedLinks
                              where sl.ToDimensionName == mlink.ToDimension.Name ||
                                    (sl.ToDimensionName == mlink.FromDimension.Name && sl.FromDimensionName == mlink.ToDimension.Name)
                              select sl).ToArray();

                if (chains.Any())
                {
                    foreach (var chain in chains)
                    {
                        QueryNodeLinkQualified previousLink = null;
                        // Each step is parsed with the step before it, so the first step gets null
                        // as its predecessor.
                        foreach (var specifiedLink in chain.Links)
                        {
                            var metaLink = FindMetaLink(model, specifiedLink);
                            InsertLink(model, links, linkChecker.ParseLink(metaLink, false, null, previousLink, specifiedLink));
                            previousLink = specifiedLink;
                        }

                        // If some attribute reaches the chain's end dimension without a chain, the
                        // located path is added too, so both routes appear.
                        if (attributes.Any(a => a.DimensionName == chain.ToDimensionName && a.LinkChain == null))
                        {
                            InsertLinks(model, links, linkChecker.GetQueryNodeLinks(mlink));
                        }
                    }
                }
                else
                {
                    InsertLinks(model, links, linkChecker.GetQueryNodeLinks(mlink));
                }
            }

            var dimNames = attributes.Select(a => a.DimensionName).ToArray();
            // At least one attribute is required, because GetDisconnectedDimensions falls back to
            // First on these names.
            var disconnectedDimensions = GetDisconnectedDimensions(model, links, dimNames).ToArray();

            if (disconnectedDimensions.Any())
            {
                var connectedDimensions = (from a in dimNames
                                           where disconnectedDimensions.Contains(a) == false
                                           select a).ToArray();
                // Only used links that run from a connected dimension to a disconnected one are
                // re-added.
                foreach (var link in usedLinks.Where(l => connectedDimensions.Contains(l.FromDimension.Name) && disconnectedDimensions.Contains(l.ToDimension.Name)))
                {
                    InsertLinks(model, links, linkChecker.GetQueryNodeLinks(link));
                }
            }

            if (attributes.Any(attr => (attr.DimensionName == model.PeriodDimension.Name && attr.FunctionDefinitionName != null)))
            {
                var list = attributes.Where(attr => (attr.FunctionDefinitionName != null && attr.DimensionName == model.PeriodDimension.Name)).Distinct();
                // These self-links are appended at the end rather than placed by InsertLink, one
                // for each distinct period attribute that has a function definition.
                links.AddRange(list.Select(attr => CreatePeriodSelfLink(model, attr.FunctionDefinitionName)));
            }

            return links;
        }

        /// <summary>
        /// Fills in FromDimensionName and ToDimensionName on the chain objects themselves, taking
        /// them from the meta links of the first and last steps. A one-step chain gets both ends
        /// from that step.
        /// </summary>
        private QueryNodeLinkChain[] GetSpecifiedLinks(IEnumerable<QueryNodeAttribute> attributes, MetaModel model)
        {
            var specifiedLinks = (from a in attributes
                                  select a.LinkChain).Where(lc => lc != null).Distinct().ToArray();

            foreach (var specifiedLink in specifiedLinks)
            {
                var fromLink = FindMetaLink(model, specifiedLink.Links.First());
                var toLink = FindMetaLink(model, specifiedLink.Links.Last());
                specifiedLink.FromDimensionName = fromLink.FromName;
                specifiedLink.ToDimensionName = toLink.ToName;
            }

            return specifiedLinks;
        }

        private IEnumerable<string> GetDisconnectedDimensions(MetaModel model, IEnumerable<QueryNodeLink> links, ICollection<string> dimensionNames)
        {
            // Names unknown to the model are skipped in the factset search. If no name is a
            // factset, the first name becomes the base.
            var baseDimension = dimensionNames.FirstOrDefault(d =>
            {
                var dim = model.FindDimension(d);
                if (dim is null)
                {
                    return false;
                }

                return dim.DimensionType == DimensionType.Factset;
            }) ?? dimensionNames.First();

            // Only a direct link to the base counts, in either direction. Example: with base F and
            // links F→A and A→B, only B is returned.
            return dimensionNames.Where(d => links.Any(l => ((l.FromDimensionName == d && l.ToDimensionName == baseDimension) ||
                                              (l.FromDimensionName == baseDimension && l.ToDimensionName == d))) == false && d != baseDimension).Distinct();
        }

        /// <summary>
        /// Builds period key (tagged with funcDef) BETWEEN the period columns funcDef + "_From" and
        /// funcDef + "_To", so funcDef "Q" uses Q_From and Q_To.
        /// </summary>
        private QueryNodeBetweenExpression CreateFuncDefBetween(string periodDim, string periodId, string funcDef)
        {
            var periodTable = new QueryNodeIdentifier(periodDim);
            var periodIdTable = new QueryNodeIdentifier(periodId);
            var funcDefFrom = new QueryNodeIdentifier(funcDef + "_From");
            var funcDefTo = new QueryNodeIdentifier(funcDef + "_To");

            var periodCommand = new QueryNodeBetweenExpression(
                _attributeNodeBuilder
                  .GetAttributeNode(new Shared.Tree.QueryNodeDimensionAttribute(periodTable, periodIdTable),
                                    new QueryNodeFunctionDefinitionName(funcDef),
                                    null),
                _attributeNodeBuilder
                  .GetAttributeNode(new Shared.Tree.QueryNodeDimensionAttribute(periodTable, funcDefFrom),
                                    null,
                                    null),
                _attributeNodeBuilder
                  .GetAttributeNode(new Shared.Tree.QueryNodeDimensionAttribute(periodTable, funcDefTo),
                                    null,
                                    null),
                false);
            return periodCommand;
        }

        private QueryNodeLink CreatePeriodSelfLink(MetaModel model, string functionDefinitionName)
        {
            CreateFuncDefBetween(model.PeriodDimension.Name, model.PeriodDimension.MainPrimaryKey.Name, functionDefinitionName);

            // This is an inner self-join of the period dimension whose condition is the between
            // range.
            var link = new QueryNodeLink
            {
                FromDimensionName = model.PeriodDimension.Name,
                ToDimensionName = model.PeriodDimension.Name,
                LinkType = Shared.LinkType.InnerJoin,
                LinkConditionTree = CreateFuncDefBetween(model.PeriodDimension.Name,
                                                          model.PeriodDimension.MainPrimaryKey.Name,
                                                          functionDefinitionName)
            };

            return link;
        }

        private Link FindMetaLink(MetaModel model, QueryNodeLinkQualified link)
        {
            // Looks up the model link by the step's dimension name and link name.
            return model.FindLinkByName(link.Dimension.Value, link.Link.Value);
        }

        /// <summary>
        /// The first link always goes in. Otherwise the first existing link that matches either end
        /// decides the position: a From match inserts the link after it, and a To match inserts it
        /// before it. If both ends match the same existing link, the candidate stays unused. With
        /// no match, the names come back unchanged and the link waits for a later pass.
        /// </summary>
        private IEnumerable<string> InsertMultiLink(List<MultiLink> links, IEnumerable<string> unlinkedDimensionNames, MultiLink link)
        {
            if (unlinkedDimensionNames.Any() == false)
            {
                return unlinkedDimensionNames;
            }

            var fromLinkIndex = -1;
            var toLinkIndex = -1;

            if (links.Count == 0)
            {
                link.IsUsed = true;
                links.Add(link);
                return unlinkedDimensionNames.Except(link.DimensionNames);
            }

            for (int index = 0; index < links.Count; index++)
            {
                var singleLink = links[index];

                if (link.FromDimension.Name == singleLink.FromDimension.Name || link.FromDimension.Name == singleLink.ToDimension.Name)
                {
                    fromLinkIndex = index;
                }

                if (link.ToDimension.Name == singleLink.FromDimension.Name || link.ToDimension.Name == singleLink.ToDimension.Name)
                {
                    toLinkIndex = index;
                }

                // Both indexes can only be set on the same index, because a single match returns
                // below.
                if (fromLinkIndex > -1 && toLinkIndex > -1)
                {
                    break;
                }

                if (fromLinkIndex > -1)
                {
                    links.Insert(fromLinkIndex + 1, link);
                    link.IsUsed = true;
                    return unlinkedDimensionNames.Except(link.DimensionNames);
                }

                if (toLinkIndex > -1)
                {
                    links.Insert(toLinkIndex, link);
                    link.IsUsed = true;
                    return unlinkedDimensionNames.Except(link.DimensionNames);
                }
            }

            return unlinkedDimensionNames;
        }

        private void InsertLinks(MetaModel model, QueryNodeLinkCollection links, IEnumerable<QueryNodeLink> linksToAdd)
        {
            foreach (var link in linksToAdd)
            {
                InsertLink(model, links, link);
            }
        }
        /// <summary>
        /// Example: with [F→A], adding A→B matches A at index 0 and goes after it, giving [F→A,
        /// A→B]. Adding X→F matches the start of index 0 and goes before it, giving [X→F, F→A]. A
        /// link that matches nothing is appended.
        /// </summary>
        private void InsertLink(MetaModel model, QueryNodeLinkCollection links, QueryNodeLink link)
        {
            var fromLinkIndex = -1;
            var toLinkIndex = -1;

            if (!links.Any())
            {
                links.Add(link);
                return;
            }

            for (int index = 0; index < links.Count(); index++)
            {
                var singleLink = links[index];

                if (link.FromDimensionName == singleLink.FromDimensionName || link.FromDimensionName == singleLink.ToDimensionName)
                {
                    fromLinkIndex = index;
                }

                if (link.ToDimensionName == singleLink.FromDimensionName)
                {
                    toLinkIndex = index;
                }

                // A link that ends where an existing factset-started link ends is placed after
                // that link.
                if (link.ToDimensionName == singleLink.ToDimensionName && model.FindDimension(singleLink.FromDimensionName).DimensionType == DimensionType.Factset)
                {
                    fromLinkIndex = index;
                }

                // Link is inserted when one of the 2 connecting groups are found.
                if (toLinkIndex > -1)
                {
                    // A To match wins over a From match at the same index and puts the new link
                    // before the one that starts at its target.
                    links.Insert(toLinkIndex, link);
                    return;
                }

                if (fromLinkIndex > -1)
                {
                    links.Insert(fromLinkIndex + 1, link);
                    return;
                }
            }

            links.Add(link);
        }
    }
}
