/*
 * Builds lookup rows for tree dimensions from tree header rows and tree node rows held in memory.
 * Each tree with at least one node yields a header row at level 0, then its node rows at their
 * level plus one. Every row has five values, ordered to match the columns chosen in the
 * constructor.
 */
using System.Collections.Generic;
using System.Linq;
using WelraTro.Framework.Meta;
using WelraTro.Reporting.Tree;

namespace WelraTro.Reporting.Lookup
{
    public class TreeStreamingLookupResult : StreamingLookupResult
    {
        private readonly TreeHeaderRow[] _trees;
        private readonly TreeStructureRow[] _treeNodes;

        public override IEnumerable<IEnumerable<object>> Rows
        {
            get
            {
                // Trees without any node are skipped, because only tree ids found among the nodes
                // are kept.
                var treeIdsWithNodes = _treeNodes.Select(i => i.TreeId).Distinct().ToArray();

                var trees = _trees.Where(i => treeIdsWithNodes.Contains(i.Id));

                foreach (var tree in trees)
                {
                    // The header row uses the tree name as its node id, and as its description
                    // when the description is null or empty.
                    yield return new object[] {tree.Name, tree.Id, tree.Name,
                        string.IsNullOrEmpty(tree.Description) ? tree.Name : tree.Description, 0};

                    foreach (var node in _treeNodes.Where(i => i.TreeId == tree.Id))
                    {
                        // For example, a node with Description "Sales", Id "S1" and LevelNo 0 in
                        // tree "T" gives ["T", tree id, "S1", "Sales (S1)", 1].
                        yield return new object[] {tree.Name, node.TreeId, node.Id, node.Description + " (" + node.Id + ")",
                            node.LevelNo + 1};
                    }
                }
            }
        }

        public TreeStreamingLookupResult()
        {
        }

        public TreeStreamingLookupResult(TreeHeaderRow[] trees, TreeStructureRow[] treeNodes, IEnumerable<LookupResultColumn> columns,
            IDictionary<TreeType, DimensionAttribute> treeTypeMapping)
        {
            _trees = trees;
            _treeNodes = treeNodes;

            // The first column is taken as it is; the rest are found by the long name mapped to
            // each tree type. Single throws if a name matches no column or several, and the
            // mapping throws if a tree type is missing.
            Columns = new[]
            {
                columns.First(),
                columns.Single(i => i.Name == treeTypeMapping[TreeType.TreeId].LongName),
                columns.Single(i => i.Name == treeTypeMapping[TreeType.Id].LongName),
                columns.Single(i => i.Name == treeTypeMapping[TreeType.Description].LongName),
                columns.Single(i => i.Name == treeTypeMapping[TreeType.LevelNo].LongName)
            };
        }
    }
}
