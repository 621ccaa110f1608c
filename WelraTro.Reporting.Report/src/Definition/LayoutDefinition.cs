/*
 * Keeps a layout's definition items and turns them into a containment tree or a depth-first flat
 * list. Building the tree sorts Items in place, so the collection stays reordered for later
 * callers. GetPersistableLayout works on copies and drops empty selection elements before it sorts
 * and validates the new layout.
 */
using System;
using System.Collections.Generic;

namespace WelraTro.Reporting.Report.Definition
{
    public class LayoutDefinition
    {
        public LayoutDefinition()
        {
            Items = new DefinitionItemCollection();
        }

        public DefinitionItemCollection Items { get; }

        public bool IsEmpty
        {
            get { return Items.Count == 0 || (Items.Count == 1 && Items[0].Type == DefinitionItemType.Report && Items[0].IsEmpty); }
        }

        public void Add(DefinitionItem item)
        {
            Items.Add(item);
        }

        public void AddRange(IEnumerable<DefinitionItem> items)
        {
            Items.AddRange(items);
        }

        /// <summary>
        /// The root is built from Items.SheetItem and the walk starts at index 1, so the item at
        /// index 0 after sorting is never added as a child.
        /// </summary>
        public DefinitionNode GetItemsTree(Boolean skipCells)
        {
            Items.Sort();
            var tree = new DefinitionNode(Items.SheetItem);
            CombineItems(tree, 1, skipCells);
            return tree;
        }
 
        public DefinitionNodeCollection GetItemsFlat(Boolean skipCells)
        {
            var tree = GetItemsTree(skipCells);
            var flat = new DefinitionNodeCollection();
            AddNodes(flat, tree.Nodes);
            return flat;
        }

        public LayoutDefinition GetPersistableLayout()
        {
            var newLayout = new LayoutDefinition();
            foreach (DefinitionItem item in Items)
            {
                DefinitionItem clone = new DefinitionItem(item);
                //remove empty elements from the story line
                for (int n = clone.Elements.Count - 1; n >= 0; n--)
                {
                    // Walking backwards keeps RemoveAt from shifting elements not yet visited.
                    // Elements that are not SelectionElement are kept.
                    var element = clone.Elements[n] as SelectionElement;
                    if (element != null && element.IsEmpty)
                    {
                        clone.Elements.RemoveAt(n);
                    }
                }
                newLayout.Add(clone);
            }
            newLayout.Items.Sort();
            newLayout.Items.Validate();

            return newLayout;
        }

        public void Dispose()
        {
            Clear();
        }

        public void Clear()
        {
            foreach (DefinitionItem item in Items)
                item.Dispose();
            Items.Clear();
        }

        static void AddNodes(DefinitionNodeCollection coll, IEnumerable<DefinitionNode> nodes)
        {
            foreach (DefinitionNode node in nodes)
            {
                coll.AddFlat(node);
                AddNodes(coll, node.Nodes);
            }
        }

        /// <summary>
        /// Adds consecutive items, starting at index, as children of parent. It stops at the first
        /// item parent does not contain, or at a cell while skipCells is set, which ends the whole
        /// level. Each child first claims its own followers recursively, and the returned count
        /// lets the caller jump past them: if the child at n claims 2 items, n advances by 2 and
        /// count grows by 3. This only works if the sort places contained items right after their
        /// container.
        /// </summary>
        int CombineItems(DefinitionNode parent, int index, Boolean skipCells)
        {
            int count = 0;
            for (int n = index; n < Items.Count; n++)
            {
                DefinitionItem item = Items[n];

                if ((skipCells && (item.Type == DefinitionItemType.Cell)) || !parent.Contains(item))
                    break;

                DefinitionNode child = new DefinitionNode(item);
                parent.Nodes.Add(child);
                
                int childCount = CombineItems(child, n + 1, skipCells);
                n += childCount;
                count += childCount + 1;
            }
            return count;
        }
    }
}
