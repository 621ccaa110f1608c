/*
 * Works out how a set of dimensions in a MetaModel can be joined, by searching the links between
 * them for direct paths and for paths of two or three hops. FindLinks starts from the best direct
 * link per target, as chosen by FindDirectLinkPaths, and adds double and then triple paths only
 * while some dimension still has no link to the base dimension. GetDimensionPartitions splits the
 * primary dimensions into groups that hang together through such links, using
 * GetDimensionPartition to seed each group and MapLinks to grow it. Factset dimensions get special
 * weight throughout, as preferred link sources, as the base dimension and as partition seeds. The
 * class keeps no state besides a depth limit, but FindLinks removes names from the set its caller
 * passes in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelraTro.CALSARIX.Shared;
using WelraTro.Toolkit.Collections.Generic;

namespace WelraTro.Framework.Meta.LinkAnalyzer 
{
    public class LinkLocator
    {
        /// <summary>
        /// Depth limit for GetLinkedDimensions: dimensions up to three link hops from the start are
        /// collected.
        /// </summary>
        private const int MaxPathLength = 3;

        /// <summary>
        /// Returns at most one default link per target, drawn from links running from the primary
        /// dimensions into dimensionNames. LinkGrouper is called with false, so the group key is
        /// only the target name (RightOuterJoin links swapped back). Competing links to one target
        /// are ranked and only the first is kept. The survivors are then ordered by GetLinkOrder,
        /// highest score first.
        /// </summary>
        public IEnumerable<Link> FindDirectLinkPaths(MetaModel model, HashSet<string> primaryDimensionNames, HashSet<string> dimensionNames)
        {
            //This method allows multiple links from Factsets to the same dimension. 
            // In this case we need this behaviour.
            var allLinks = FindDirectLinks(model, primaryDimensionNames, dimensionNames);

            // see if there are any 'other' detail dimensions to include
            string detailDimension = null;
            // Factset dimensions among dimensionNames; only when there are at least two is a
            // preferred detail dimension picked, used as the last tie-breaker below.
            var otherDetailDimensionNames = dimensionNames.Where(dName => model.MetaDimensions[dName].DimensionType == DimensionType.Factset).ToArray();
            if (otherDetailDimensionNames.Length > 1)
            {
                var otherDetailDims = otherDetailDimensionNames.ToHashSet();
                // Same set on both sides: links between any two of these factsets, with self pairs
                // dropped by FindDirectLinks.
                var otherDetailLinks = FindDirectLinks(model, otherDetailDims, otherDetailDims);
                // When no two of these detail dimensions are linked, no detail dimension is chosen.
                var otherDetailLink = otherDetailLinks.FirstOrDefault();

                // The source of the first such link becomes the preferred detail dimension; which
                // link comes first follows set enumeration order.
                detailDimension = otherDetailLink?.FromName;
            }

            // Lets the ranking test whether a candidate's source also links on to a factset that
            // is among the requested dimensions.
            var allDimensions = primaryDimensionNames.Union(dimensionNames).ToHashSet();

            return allLinks
                .GroupBy(l => LinkGrouper(primaryDimensionNames, l, false))
                .Select(linkGroup => linkGroup
                    .OrderBy(l =>
                    {
                        // Ranking within one target: first links whose source has its own link to
                        // a factset in allDimensions, then links from a factset (false sorts
                        // before true), then links from detailDimension. Example: for two links to
                        // one target, one from a plain dimension and one from a factset, where
                        // neither source has such a sub link, the factset one wins.
                        var hasSubLink = l.FromDimension.Links.Any(subLink => subLink.ToDimension.DimensionType == DimensionType.Factset && allDimensions.Contains(subLink.ToDimension.Name));
                        return hasSubLink ? 0 : 1;
                    })
                    .ThenBy(l => l.FromDimension.DimensionType != DimensionType.Factset)
                    .ThenBy(l => l.FromName != detailDimension)
                    .First())
                .OrderByDescending(GetLinkOrder);
        }

        /// <summary>
        /// Builds the join set for dimensionNames: direct paths first, then two-hop paths, then
        /// three-hop paths. Each later stage runs only while GetUnlinkedDimensions still reports a
        /// dimension with no link to the base dimension. A single requested dimension needs no
        /// join, so an empty list comes back.
        /// </summary>
        public IEnumerable<MultiLink> FindLinks(MetaModel model, HashSet<string> primaryDimensionNames, HashSet<string> dimensionNames)
        {
            // Snapshot taken before dimensionNames is changed below, so the completeness checks
            // still see every requested name.
            var dimNamesList = dimensionNames.ToArray();
            if (dimNamesList.Length == 1)
                return new List<MultiLink>();

            var directLinks = FindDirectLinkPaths(model, primaryDimensionNames, dimensionNames).ToArray();
            var allLinks = directLinks.Select(lnk => new MultiLink { Link1 = lnk, Link1Reverse = false, Link2 = null, Link3 = null }).ToList();

            // now remove the linked dims from the names so they can't be used for any sub linking
            foreach (var link in directLinks)
            {
                // This edits the caller's set: afterwards it holds only names no direct link
                // reached, and it becomes the target list for FindDoubleLinks.
                dimensionNames.Remove(link.ToName);
            }

            if (!CheckLinkGraphComplete(model, allLinks, dimNamesList))
                foreach (var dlnk in FindDoubleLinks(model, dimNamesList, dimensionNames))
                {
                    // A multi-hop path is kept only if no link already in the list ends at its
                    // target, so a target reached earlier is not reached again.
                    if (allLinks.All(lnk => lnk.ToDimension != dlnk.ToDimension))
                        allLinks.Add(dlnk);
                }

            // ToList fixes the unlinked names before allLinks grows in the loop; the triple search
            // starts from every requested name but ends only at these.
            if (!CheckLinkGraphComplete(model, allLinks, dimNamesList))
                foreach (var dlnk in FindTripleLinks(model, dimNamesList, GetUnlinkedDimensions(model, allLinks, dimNamesList).ToList()))
                {
                    if (allLinks.All(lnk => lnk.ToDimension != dlnk.ToDimension))
                        allLinks.Add(dlnk);
                }

            return allLinks;
        }

        /// <summary>
        /// True when every requested dimension has a link, in either direction, to the base
        /// dimension; links that only reach other dimensions don't count.
        /// </summary>
        private bool CheckLinkGraphComplete(MetaModel model, List<MultiLink> links, 
            ICollection<string> dimensionNames)
        {
            return !GetUnlinkedDimensions(model, links, dimensionNames).Any();
        }

        /// <summary>
        /// The base is the first name that resolves to a factset, skipping names FindDimension
        /// can't resolve. Without a factset the first name is used, so dimensionNames must not be
        /// empty. Example: for {Customer, Sales, Region}, with Sales a factset and one link
        /// Sales→Customer, only Region is returned.
        /// </summary>
        private IEnumerable<string> GetUnlinkedDimensions(MetaModel model, List<MultiLink> links, 
            ICollection<string> dimensionNames)
        {
            var baseDimension = dimensionNames
                .FirstOrDefault(d =>
                {
                    var dim = model.FindDimension(d);
                    if (dim == null) return false;
                    return dim.DimensionType == DimensionType.Factset;
                }) ?? dimensionNames.First();
            return dimensionNames
                .Where(d => d != baseDimension && !links.Any(l => (l.FromDimension.Name == d && l.ToDimension.Name == baseDimension) ||
                                            (l.FromDimension.Name == baseDimension && l.ToDimension.Name == d)));
        }

        /// <summary>
        /// Splits the primary dimensions into groups in two passes. The first pass asks
        /// GetDimensionPartition for a group among the primary dimensions still left and removes
        /// it, so the loop ends only if each group holds at least one remaining name. The second
        /// pass grows each group against primary and secondary dimensions together and turns the
        /// names into MetaDimension objects.
        /// </summary>
        public IEnumerable<MetaDimension[]> GetDimensionPartitions(MetaModel model, HashSet<string> primaryDimensions, HashSet<string> secondaryDimensions)
        {
            var partitions = new List<MetaDimension[]>();
            var dimensions = new List<HashSet<string>>();

            var allDimensions = primaryDimensions.Union(secondaryDimensions).ToHashSet();

            var remainingDimensions = new HashSet<string>(primaryDimensions);
            while (remainingDimensions.Any())
            {
                var dimensionPartition = GetDimensionPartition(model, remainingDimensions, primaryDimensions);
                remainingDimensions.RemoveAll(dimensionPartition);

                dimensions.Add(dimensionPartition);
            }

            foreach (var partitionDimensions in dimensions)
            {
                // Expansion against all dimensions lets reachable secondary dimensions join the
                // group; the group's own names are added after it, in case the expansion didn't
                // return them.
                var completeDimensionPartition = GetDimensionPartition(model, partitionDimensions, allDimensions);
                completeDimensionPartition.AddRange(partitionDimensions);

                partitions.Add(completeDimensionPartition.
                    Select(dim => model.MetaDimensions[dim])
                    .ToArray());
            }

            return partitions.ToArray();
        }

        /// <summary>
        /// Collects dimensions reached over default links in either direction within MaxPathLength
        /// hops, depth first. The start dimension itself can appear when a path leads back to it.
        /// </summary>
        public IEnumerable<MetaDimension> GetLinkedDimensions(MetaDimension dim, LinkDirection linkDirection = LinkDirection.Both)
        {
            var linkedDims = new List<MetaDimension>();
            GetLinked(dim, linkedDims, MaxPathLength);
            return linkedDims;
        }

        /// <summary>
        /// Pairs every primary dimension with every different secondary one and keeps, per pair,
        /// the first default link from the primary to the secondary. Null or empty name sets give
        /// an empty result. Names are resolved at once, but the pairing reruns each time the result
        /// is enumerated.
        /// </summary>
        public IEnumerable<Link> FindDirectLinks(MetaModel model, HashSet<string> primaryDimensionNames,
            HashSet<string> secondaryDimensionNames)
        {
            if (primaryDimensionNames == null || secondaryDimensionNames == null || !primaryDimensionNames.Any() ||
                !secondaryDimensionNames.Any())
                return Enumerable.Empty<Link>();

            var primaryDimensions = primaryDimensionNames.Select(dname => model.MetaDimensions[dname]).ToArray();
            var secondaryDimensions = secondaryDimensionNames.Select(dname => model.MetaDimensions[dname]).ToArray();

            return primaryDimensions
                .SelectMany(dim1 => secondaryDimensions, (dim1, dim2) => new { dim1, dim2 })
                .Where(a => a.dim1 != a.dim2)
                .Select(a => a.dim1.Links.Find(link => (link.ToDimension == a.dim2 && link.IsDefaultLink)))
                .Where(l => l != null);

        }

        /// <summary>
        /// Copies the link with its ends and attribute lists swapped and marks it RightOuterJoin;
        /// LinkGrouper reads that join type to swap the ends back when grouping.
        /// </summary>
        private Link ReverseLink(Link link)
        {
            if (link == null)
                return null;

            return new Link(link)
            {
                ToDimension = link.FromDimension,
                FromDimension = link.ToDimension,
                ToAttributes = link.FromAttributes,
                FromAttributes = link.ToAttributes,
                LinkType = LinkType.RightOuterJoin
            };
        }

        /// <summary>
        /// Sort score for direct links: factset to factset scores 7 (4+2+1), factset to plain 2,
        /// plain to factset 1, plain to plain 0. One is taken off when any source attribute is a
        /// SqlSubquery formula, so such a factset→factset link scores 6.
        /// </summary>
        private int GetLinkOrder(Link link)
        {
            var order = 0;
            order += (link.FromDimension.DimensionType == DimensionType.Factset && link.ToDimension.DimensionType == DimensionType.Factset ? 4 : 0);
            order += (link.FromDimension.DimensionType == DimensionType.Factset ? 2 : 0);
            order += (link.ToDimension.DimensionType == DimensionType.Factset ? 1 : 0);
            order += (link.FromAttributes != null && link.FromAttributes.Any(a => a.FormulaType == FormulaType.SqlSubquery) ? -1 : 0);
            return order;
        }

        /// <summary>
        /// Finds two-hop paths dim1→X→dim2 for each pair of a primary and a different secondary
        /// dimension, where the second hop is found in dim2.ReverseLinks. For a factset dim1 it
        /// also tries each factset F linking into dim1, reversing that link so the path reads
        /// dim1→F→dim2, provided dim2 or F is primary.
        /// </summary>
        private IReadOnlyCollection<MultiLink> FindDoubleLinks(MetaModel model, IEnumerable<string> primaryDimensionNames, IEnumerable<string> secondaryDimensionNames)
        {
            var primaryDimensions = primaryDimensionNames.Select(dname => model.MetaDimensions[dname]).ToArray();
            var secondaryDimensions = secondaryDimensionNames.Select(dname => model.MetaDimensions[dname]).ToArray();

            var allLinks = new List<MultiLink>();
            foreach (var dim1 in primaryDimensions)
            {
                foreach (var dim2 in secondaryDimensions)
                {
                    if (dim1 == dim2) continue;

                    var linksFound = new List<MultiLink>();

                    // find detail->detail links
                    if (dim1.DimensionType == DimensionType.Factset)
                    {
                        var detailDetailLinks = dim1.ReverseLinks.Where(lnk => lnk.FromDimension.DimensionType == DimensionType.Factset);
                        foreach (var detailDetailLink in detailDetailLinks)
                        {
                            if (primaryDimensions.Contains(dim2) || primaryDimensions.Contains(detailDetailLink.FromDimension))
                            {
                                foreach (var reverseLink in dim2.ReverseLinks)
                                {
                                    if (detailDetailLink.FromDimension == reverseLink.FromDimension)
                                    {
                                        // The first hop is the reversed factset link, so it runs
                                        // from dim1 to F as a RightOuterJoin.
                                        linksFound.Add(new MultiLink
                                        {
                                            Link1 = ReverseLink(detailDetailLink),
                                            Link1Reverse = false,
                                            Link2 = reverseLink,
                                            Link2Reverse = false
                                        });
                                    }
                                }
                            }
                        }
                    }

                    // General case: X is any target of dim1's links that also links into dim2.
                    // When X is a factset, the path survives only if dim1 or dim2 is a factset
                    // too, so Customer→Sales→Region with only Sales a factset is dropped.
                    foreach (var link in dim1.Links)
                    {
                        foreach (var reverseLink in dim2.ReverseLinks)
                        {
                            if (link.ToDimension == reverseLink.FromDimension)
                            {
                                // a path through a detail dim is only taken when one of its links is detail->detail
                                if (link.ToDimension.DimensionType != DimensionType.Factset ||
                                    (link.ToDimension.DimensionType == DimensionType.Factset && link.FromDimension.DimensionType == DimensionType.Factset ||
                                     reverseLink.ToDimension.DimensionType == DimensionType.Factset && reverseLink.FromDimension.DimensionType == DimensionType.Factset))
                                    linksFound.Add(new MultiLink
                                    {
                                        Link1 = link,
                                        Link1Reverse = false,
                                        Link2 = reverseLink,
                                        Link2Reverse = false
                                    });
                            }
                        }
                    }
                    // Paths for every pair are collected without removing duplicates, so one
                    // target may get several paths; FindLinks keeps the first.
                    var foundLinks = linksFound.ToArray();
                    if (foundLinks.Any())
                    {
                        allLinks.AddRange(foundLinks);
                    }
                }
            }

            return allLinks;
        }

        /// <summary>
        /// Lazily yields three-hop paths from a primary dimension to a name in
        /// secondaryDimensionNames, never returning to a dimension already on the path. A factset
        /// start first leaves through the reverse of each factset→dim1 link. Every start then tries
        /// its own links, where IsLinkDirectionIsOk must be false for each hop, so no hop runs from
        /// a non-factset into a factset.
        /// </summary>
        private IEnumerable<MultiLink> FindTripleLinks(MetaModel model, IEnumerable<string> primaryDimensionNames, ICollection<string> secondaryDimensionNames)
        {
            var dimensions = primaryDimensionNames.Select(dname => model.MetaDimensions[dname]);

            foreach (var dim1 in dimensions)
            {
                List<Link> links;

                // find detail->detail links to start with
                if (dim1.DimensionType == DimensionType.Factset)
                {
                    var detailDetailLinks = dim1.ReverseLinks.Where(lnk => lnk.FromDimension.DimensionType == DimensionType.Factset);
                    foreach (var ddLink in detailDetailLinks)
                    {
                        var link1 = ReverseLink(ddLink);
                        var dim2 = link1.ToDimension;
                        // IsCircularReference rejects hops back to a dimension already on the
                        // path, which at this point is only dim1.
                        if (dim2 != null && !IsCircularReference(link1, dim1))
                        {
                            foreach (var link2 in dim2.Links)
                            {
                                var dim3 = link2.ToDimension;
                                if (dim3 != null && !IsCircularReference(link2, dim1, dim2))
                                {
                                    // In this branch only the last hop is filtered: it must not
                                    // return to the path and must end at a secondary name.
                                    foreach (var link3 in dim3.Links.Where(link => !IsCircularReference(link, dim1, dim2, dim3) && secondaryDimensionNames.Contains(link.ToDimensionName)))
                                    {
                                        yield return new MultiLink
                                        {
                                            Link1 = link1,
                                            Link1Reverse = false,
                                            Link2 = link2,
                                            Link2Reverse = false,
                                            Link3 = link3,
                                            Link3Reverse = false
                                        };
                                    }
                                }
                            }
                        }
                    }
                }

                // now get all the other links
                links = dim1.Links;
                foreach (var link1 in links)
                {
                    var dim2 = link1.ToDimension;

                    if (dim2 != null && !IsLinkDirectionIsOk(link1) && !IsCircularReference(link1, dim1))
                    {
                        foreach (var link2 in dim2.Links)
                        {
                            var dim3 = link2.ToDimension;
                            if (dim3 != null && !IsLinkDirectionIsOk(link2) && !IsCircularReference(link2, dim1, dim2))
                            {
                                foreach (var link3 in dim3.Links)
                                {
                                    if (!IsLinkDirectionIsOk(link3) && !IsCircularReference(link3, dim1, dim2, dim3) && secondaryDimensionNames.Contains(link3.ToDimensionName))
                                    {
                                        yield return new MultiLink
                                        {
                                            Link1 = link1,
                                            Link1Reverse = false,
                                            Link2 = link2,
                                            Link2Reverse = false,
                                            Link3 = link3,
                                            Link3Reverse = false
                                        };
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True only for a link from a non-factset into a factset; links into plain dimensions and
        /// factset→factset links give false, and FindTripleLinks keeps only those.
        /// </summary>
        private bool IsLinkDirectionIsOk(Link link)
        {
            if (link.ToDimension.DimensionType != DimensionType.Factset)
                return false;

            if (link.ToDimension.DimensionType == DimensionType.Factset && link.FromDimension.DimensionType == DimensionType.Factset)
                return false;

            return true;
        }
        /// <summary>
        /// True when the link's target is any of the given dimensions, compared by reference.
        /// </summary>
        private bool IsCircularReference(Link link, params MetaDimension[] dimensionsInUse)
        {
            return dimensionsInUse.Any(dim => dim == link.ToDimension);
        }

        /// <summary>
        /// Picks one group of names from partitionsDimensions and grows it over direct, double and
        /// triple links into secondaryDimensions. With several factsets it seeds from factsets
        /// linked to each other or sharing a link target, else from the first factset. With one
        /// factset that factset seeds; with none it walks back along links to a source. The last
        /// resort is the first name alone, so partitionsDimensions must not be empty.
        /// </summary>
        private HashSet<string> GetDimensionPartition(MetaModel model, HashSet<string> partitionsDimensions, HashSet<string> secondaryDimensions)
        {
            var directLinks = FindDirectLinks(model, partitionsDimensions, secondaryDimensions).ToArray();
            var doubleLinks = FindDoubleLinks(model, partitionsDimensions, secondaryDimensions).ToList();
            doubleLinks = doubleLinks.Union(FindTripleLinks(model, partitionsDimensions, secondaryDimensions)).ToList();


            // Select Factsets in PrimaryDimensions
            var factsets = partitionsDimensions.Where(d => model.MetaDimensions[d].DimensionType == DimensionType.Factset).ToHashSet();

            ILink[] links;
            ILink link;

            if (factsets.Count() > 1)
            {
                // Direct links between factsets of the group; both ends of each seed the result.
                var foundLinks = FindDirectLinks(model, factsets, factsets).ToList();
                var linkedDimensions = new HashSet<string>();
                if (foundLinks.Any())
                {
                    linkedDimensions.UnionWith(foundLinks.Select(d => d.FromName));
                    linkedDimensions.UnionWith(foundLinks.Select(d => d.ToName));
                    MapLinks(linkedDimensions, directLinks, doubleLinks);
                }

                // Direct and multi-hop links leaving a factset of the group, mixed through the
                // ILink view.
                var factsetLinks = directLinks.Union<ILink>(doubleLinks).Where(l => factsets.Contains(l.FromDimension.Name)).ToList();

                // Sources of links whose target is reached by more than one such link; e.g.
                // Sales→Date and Returns→Date put both Sales and Returns in the set.
                var linksToFactsets = factsetLinks
                    .GroupBy(l => l.ToDimension)
                    .Where(g => g.Count() > 1)
                    .Select(g => g.Select(l => l.FromDimension.Name))
                    .SelectMany(i => i)
                    .ToHashSet();

                if (linksToFactsets.Any())
                {
                    MapLinks(linksToFactsets, directLinks, doubleLinks);
                }

                // Both seed sets were already grown by MapLinks, so their union is returned as is.
                if (linkedDimensions.Any() || linksToFactsets.Any())
                {
                    linkedDimensions.UnionWith(linksToFactsets);
                    return linkedDimensions;
                }
                else
                {
                    // No factset is tied to another, so only the first in set order seeds this
                    // group; the others are left for later calls.
                    var factsetPartition = new HashSet<string>
                    {
                    factsets.First()
                    };
                    MapLinks(factsetPartition, directLinks, doubleLinks);
                    return factsetPartition.ToHashSet();
                }
            }
            else if (factsets.Count() == 1)
            {
                // MapLinks grows the new set built by ToHashSet above, not the caller's set.
                MapLinks(factsets, directLinks, doubleLinks);
                return factsets;
            }
            else
            {
                // find ONE relation to Factsets in one or two links
                links = directLinks.Union<ILink>(doubleLinks).ToArray();
                // Walks backwards at most five steps, each time moving to a link that ends where
                // the current one starts. Example: with B→C listed first and A→B present, the walk
                // moves to A→B, finds nothing ending at A and seeds the group with A.
                link = links.FirstOrDefault();
                bool found = true;
                int i = 0;
                while (found && link != null && i++ < 5)
                {
                    found = false;
                    foreach (var lnk in links)
                    {
                        if (lnk.ToDimension == link.FromDimension)
                        {
                            found = true;
                            link = lnk;
                            break;
                        }
                    }
                }

                if (link != null)
                {
                    var linkedDimensions = new HashSet<string>
                    {
                    link.FromDimension.Name
                    };
                    MapLinks(linkedDimensions, directLinks, doubleLinks);
                    return linkedDimensions;
                }
            }

            // Reached only with no factsets and no links at all.
            return new HashSet<string>
            {
                partitionsDimensions.First()
            };
        }

        /// <summary>
        /// Grows linkedDimensions in place. A direct link from a member to a non-member adds its
        /// target, and a multi-hop link meeting the same test adds the target of each hop. At least
        /// five passes run; after that it goes on while the last pass added a name.
        /// </summary>
        private void MapLinks(HashSet<string> linkedDimensions, Link[] directLinks, ICollection<MultiLink> doubleLinks)
        {
            int i = 0;
            bool found = true;
            while (i++ < 5 || found)       // continues until no more
            {
                found = false;
                foreach (var lnk in directLinks)
                {
                    if (linkedDimensions.Contains(lnk.FromName) && !linkedDimensions.Contains(lnk.ToName))
                    {
                        found = true;
                        linkedDimensions.Add(lnk.ToName);
                    }
                }
                foreach (var lnk in doubleLinks)
                {
                    if (lnk.FromDimension != null && lnk.ToDimension != null && linkedDimensions.Contains(lnk.FromDimension.Name) && !linkedDimensions.Contains(lnk.ToDimension.Name))
                    {
                        found = true;
                        linkedDimensions.Add(lnk.Link1.ToName);
                        linkedDimensions.Add(lnk.Link2.ToName);
                        if (lnk.Link3 != null)
                            linkedDimensions.Add(lnk.Link3.ToName);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the key FindDirectLinkPaths groups by: the target name, plus the source name when
        /// the source is a factset, the target is primary and multiple factset links are allowed,
        /// otherwise an empty string. RightOuterJoin links are keyed with their ends swapped. The
        /// anonymous type compares by value, which lets GroupBy merge equal keys.
        /// </summary>
        private Object LinkGrouper(HashSet<string> primaryDimensions, Link l, bool allowMultipleLinksFromFactsets = true)
        {
            var fromDimension = l.FromDimension;
            var toDimension = l.ToDimension;
            if (l.LinkType == LinkType.RightOuterJoin)
            {
                fromDimension = l.ToDimension;
                toDimension = l.FromDimension;
            }

            return new
            {
                ToDimension = toDimension.Name,
                FromDimension = (fromDimension.DimensionType == DimensionType.Factset && primaryDimensions.Contains(toDimension.Name)) && allowMultipleLinksFromFactsets ? fromDimension.Name : ""
            };
        }

        /// <summary>
        /// Each newly seen dimension is added before recursing with maxLength one lower, so list
        /// doubles as the visited set that stops cycles; at zero nothing more is added.
        /// </summary>
        private void GetLinked(MetaDimension dim, List<MetaDimension> list, int maxLength)
        {
            if (maxLength > 0)
            {
                // forwards
                foreach (var link in dim.ReverseLinks.Where(lnk => lnk.IsDefaultLink && !list.Contains(lnk.FromDimension)))
                {
                    list.Add(link.FromDimension);
                    GetLinked(link.FromDimension, list, maxLength - 1);
                }

                // backwards
                foreach (var link in dim.Links.Where(lnk => lnk.IsDefaultLink && !list.Contains(lnk.ToDimension)))
                {
                    list.Add(link.ToDimension);
                    GetLinked(link.ToDimension, list, maxLength - 1);
                }
            }
        }
    }
}
