/*
 * Extension helpers that pick storage-related module nodes and build attribute mappings from them.
 * GetStorageNodes gathers a node's direct children plus the children of its hidden-items children
 * and keeps only those with a storage type. The selector methods then filter such node sequences
 * by storage type and project each node's Value as a ModuleInfo, which is null whenever Value is
 * some other type. The AddMapping overloads append mappings built from attribute nodes or from
 * report parameters.
 */
using WelraTro.Reporting;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Reporting.Rql;
using WelraTro.Toolkit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace WelraTro.ReportDesigner
{
    internal static class StorageExtensions
    {
        /// <summary>
        /// Returns one deferred action per matching parameter mapping (name compared ignoring case,
        /// null values skipped); the query walks Mappings lazily, so callers must materialize it
        /// before invoking any action that removes from that same list.
        /// </summary>
        public static IEnumerable<Action> GetStorageParameterUse(this LayoutDefinition layout, string parameterName)
        {
            return from item in layout.Items
                   where item.HasStorage
                   from mapping in item.Storage.Mappings.OfType<ParameterAttributeMapping>()
                        .Where(mapping => mapping.Value != null && mapping.Value.Equals(parameterName, StringComparison.InvariantCultureIgnoreCase))
                   select new Action(() => item.Storage.Mappings.Remove(mapping));
        }

        public static IEnumerable<ModuleNode> GetStorageNodes(this ModuleNode dim)
        {
            if (dim.Nodes == null)
                return Enumerable.Empty<ModuleNode>();

            // Union drops duplicates, so a node reached both directly and through a hidden-items
            // child appears once.
            return dim.GetChildren().Union(dim.GetHidden().SelectMany(n => n.GetChildren())).Where(node => node.StorageType != ModuleStorageType.None);
        }

        private static IEnumerable<ModuleNode> GetChildren(this ModuleNode node)
        {
            // OfType keeps only ModuleNode entries and silently drops every other entry in Nodes.
            return from n in node.Nodes.OfType<ModuleNode>()
                   select n;
        }

        private static IEnumerable<ModuleNode> GetHidden(this ModuleNode node)
        {
            return node.GetChildren().Where(c => c.Type == ModuleInfoType.HiddenItems);
        }

        public static IEnumerable<ModuleInfo> GetStorageKeyInfos(this IEnumerable<ModuleNode> nodes, IList<ModuleNode> attrs = null)
        {
            // Stored and stored-hidden keys always qualify; with attrs given, any stored node
            // whose UniqueName is listed also does, so a Value node named in attrs becomes a key
            // info too.
            return from n in nodes
                   where n.StorageType == ModuleStorageType.StoredKey || n.StorageType == ModuleStorageType.StoredHiddenKey || (attrs != null && n.StorageType != ModuleStorageType.None && attrs.Any(a => a.UniqueName == n.UniqueName))
                   select n.Value as ModuleInfo;
        }

        public static IEnumerable<ModuleInfo> GetValueInfos(this IEnumerable<ModuleNode> nodes)
        {
            return from n in nodes
                   where n.StorageType == ModuleStorageType.Value
                   select n.Value as ModuleInfo;
        }

        public static IEnumerable<ModuleInfo> GetStorageInfos(this IEnumerable<ModuleNode> nodes)
        {
            return from n in nodes
                   where n.StorageType != ModuleStorageType.None
                   select n.Value as ModuleInfo;
        }

        public static IEnumerable<ModuleInfo> ByCategory(this IEnumerable<ModuleNode> nodes, StorageCategory category)
        {
            // Only the Key category selects key nodes; any other category returns every non-key
            // node, including those whose storage type is None.
            return from n in nodes
                   where IsKey(n) == (category == StorageCategory.Key)
                   select n.Value as ModuleInfo;
        }

        public static ModuleInfo GetDefault(this IEnumerable<ModuleInfo> valueAttributes, string attrName)
        {
            // Prefers the attribute named attrName, otherwise the first one: for ["A","B"] and "C"
            // it returns A, and for an empty sequence null.
            return valueAttributes.FirstOrDefault(va => va.Name == attrName) ?? valueAttributes.FirstOrDefault();
        }

        public static void AddMapping(this List<AttributeMapping> list, IEnumerable<ModuleNode> attributes)
        {
            // The cast throws InvalidCastException when a node's Value is not an AttributeInfo.
            list.AddRange(attributes.Select(attr => new MetaAttributeMapping((AttributeInfo)attr.Value, attr.GetDisplayName())));
        }

        public static void AddMapping(this List<AttributeMapping> list, IEnumerable<Parameter> parameters)
        {
            // Value holds the parameter name, which is what GetStorageParameterUse later matches;
            // Name stays null for parameters without a source.
            list.AddRange(parameters.Select(p => new ParameterAttributeMapping
            {
                Name = p.Source == null ? null : p.Source.Attribute,
                Value = p.Name,
            }));
        }

        private static bool IsKey(ModuleNode node)
        {
            // Plain, stored and stored-hidden keys all count as keys here, unlike
            // GetStorageKeyInfos, which takes only the stored ones.
            return node.StorageType == ModuleStorageType.Key || node.StorageType == ModuleStorageType.StoredKey || node.StorageType == ModuleStorageType.StoredHiddenKey;
        }
    }
}
