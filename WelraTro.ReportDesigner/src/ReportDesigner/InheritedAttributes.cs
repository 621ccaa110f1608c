/*
 * Resolves report attributes against a MetaInfo into module nodes and sorts them into a group list
 * and a filter list. Result attributes with Group aggregation become groups, while every other
 * result attribute and every plain AttributeInfo become filters. Names that MetaInfo cannot
 * resolve are recorded as invalid and are not added. Each list skips a node whose UniqueName it
 * already holds.
 */
namespace WelraTro.ReportDesigner
{
    using Reporting;
    using Reporting.Report.Definition;
    using Reporting.Rql;
    using ReportDesigner.Shared.ViewModels.Windows;
    using System.Collections.Generic;
    using System.Linq;
    using Toolkit;

    internal class InheritedAttributes
    {
        private readonly MetaInfo _meta;
        private readonly CompareAttr _compareAttr = new CompareAttr();
        private readonly List<ModuleNode> _filters = new List<ModuleNode>();
        private readonly List<ModuleNode> _groups = new List<ModuleNode>();
        private UniqueList<string> _invalidAttributes = new UniqueList<string>();

        /// <summary>
        /// Two nodes count as equal when the hash codes of their UniqueName values match, which
        /// lets All merge a group and a filter for the same attribute.
        /// </summary>
        private class CompareAttr : IEqualityComparer<ModuleNode>
        {
            public bool Equals(ModuleNode x, ModuleNode y)
            {
                return GetHashCode(x) == GetHashCode(y);
            }
            public int GetHashCode(ModuleNode obj)
            {
                return obj.UniqueName.GetHashCode();
            }
        }

        internal InheritedAttributes(MetaInfo meta)
        {
            _meta = meta;
        }

        public IEnumerable<ModuleNode> Filters
        {
            get
            {
                return _filters;
            }
        }

        public IEnumerable<ModuleNode> Groups
        {
            get
            {
                return _groups;
            }
        }

        /// <summary>
        /// Groups come first, and a node present in both lists appears once: groups [A] and filters
        /// [A, B] yield A, B.
        /// </summary>
        public IEnumerable<ModuleNode> All
        {
            get
            {
                return _groups.Union(_filters).Distinct(_compareAttr);
            }
        }

        internal IReadOnlyCollection<string> InvalidAttributes => _invalidAttributes;

        /// <summary>
        /// Calling this again appends to the existing lists rather than replacing them.
        /// </summary>
        internal void AddRange(IEnumerable<ResultAttribute> attrs)
        {
            foreach (ResultAttribute attr in attrs)
            {
                if (attr.Aggregation == RqlAggregation.Group)
                    AddGroup(attr);
                else
                    AddFilter(attr);
            }
        }

        internal void AddRange(IEnumerable<AttributeInfo> attrs)
        {
            foreach (AttributeInfo attr in attrs)
                AddFilter(attr);
        }

        private void AddGroup(ResultAttribute attr)
        {
            ModuleNode newNode = _meta.GetModuleNode(attr.UniqueName);
            if (newNode == null)
            {
                _invalidAttributes.Add(attr.UniqueName);
                return;
            }
            if (_groups.All(gr => gr.UniqueName != attr.UniqueName))
                _groups.Add(newNode);
        }

        private void AddFilter(AttributeInfo attr)
        {
            ModuleNode newNode = _meta.GetModuleNode(attr.UniqueName);
            if (newNode == null)
            {
                _invalidAttributes.Add(attr.UniqueName);
                return;
            }
            if (_filters.All(f => f.UniqueName != newNode.UniqueName))
                _filters.Add(newNode);
        }
    }
}
