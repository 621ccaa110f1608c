/*
 * Finds the shortest link paths from one dimension to any of the target dimensions. The
 * constructor builds a tree recursively over default links, following both a dimension's own links
 * and its reverse links; it never revisits a dimension on the current branch, never enters
 * excluded ones and stops at targets. GetPaths then walks the tree depth-first with one shared
 * LinkPath and clones it at each target, and GetShortestLinkPaths keeps only the paths of minimal
 * length.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelraTro.Framework.Meta
{
    internal class LinkTree
    {
        internal static LinkPathList GetShortestLinkPaths(MetaDimension dim, MetaDimensionList targetDims, MetaDimensionList excludedDims)
        {
            MetaDimensionList pathDims = new MetaDimensionList();
            LinkTree tree = new LinkTree(dim, null, targetDims, pathDims, excludedDims);
            LinkPathList linkPaths = new LinkPathList();
            LinkPath path = new LinkPath(dim);
            tree.GetPaths(linkPaths, path);

            // With zero or one path the list is returned as found; otherwise only paths of the
            // shortest length remain, so lengths 2, 1 and 1 keep both one-link paths.
            if (linkPaths.Count > 1)
            {
                int minCount = linkPaths[0].Count;
                for (int i = 1; i < linkPaths.Count; i++)
                    minCount = linkPaths[i].Count < minCount ? linkPaths[i].Count : minCount;

                LinkPathList ret = new LinkPathList();
                ret.AddRange(linkPaths.Where(p => p.Count == minCount));

                return ret;
            }
            return linkPaths;
        }

        private readonly IList<LinkTree> _subTrees;
        private readonly Link _link;
        private readonly bool _isLeaf;

        private LinkTree(MetaDimension dim, Link lnk, MetaDimensionList targetDims,
                         MetaDimensionList pathDims, MetaDimensionList excludedDims)
        {
            MetaDimension currentDim = dim;
            // pathDims holds the dimensions on the current branch. Adding here and removing at the
            // end of the constructor makes it a backtracking stack shared by every recursive call.
            pathDims.Add(dim);

            _link = lnk;
            _subTrees = new List<LinkTree>();
            // A target ends its branch even when other targets lie beyond it.
            _isLeaf = targetDims.Contains(dim);

            if (currentDim != null && !_isLeaf)
            {
                // The root counts as one, so branching happens from at most the third dimension
                // and a path has at most three links.
                if (pathDims.Count <= 3)
                {
                    foreach (Link fwdLnk in currentDim.Links)
                    {
                        if (fwdLnk.IsDefaultLink && !pathDims.Contains(fwdLnk.ToDimension) &&
                            !excludedDims.Contains(fwdLnk.ToDimension))
                            _subTrees.Add(new LinkTree(fwdLnk.ToDimension, fwdLnk, targetDims, pathDims, excludedDims));
                    }

                    foreach (Link revLnk in currentDim.ReverseLinks)
                    {
                        if (revLnk.IsDefaultLink && !pathDims.Contains(revLnk.FromDimension) &&
                            !excludedDims.Contains(revLnk.FromDimension))
                            _subTrees.Add(new LinkTree(revLnk.FromDimension, revLnk, targetDims, pathDims, excludedDims));
                    }
                }
            }
            pathDims.Remove(dim);
        }

        private void GetPaths(LinkPathList linkPaths, LinkPath path)
        {
            if (_link != null)
                path.Add(_link);

            foreach (LinkTree subTree in _subTrees)
                subTree.GetPaths(linkPaths, path);

            // A leaf has no subtrees, so the clone holds exactly the links from the root down to
            // this target.
            if (_isLeaf)
                linkPaths.Add(path.Clone());

            // Removing this node's link restores the path for the next sibling; at the root, which
            // has no link, the path is already empty.
            if (path.Count > 0)
                path.RemoveLast();
        }
    }
}
