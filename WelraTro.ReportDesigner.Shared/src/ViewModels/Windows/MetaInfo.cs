/*
 * Holds the metadata the report designer works with: modules, expressions, KPIs, parameters,
 * functions, access modules, drill-to definitions and dimension trees. It also answers lookups
 * against that data. GetSubset picks sections by MetaInfoTypes flags. Merge copies the flagged
 * sections of another instance onto this one and rebuilds a private index when modules are
 * replaced or no index exists yet. BuildIndex walks the module tree into a dictionary from unique
 * names and group names to entries that hold a node and a group name. GetModuleNode,
 * GetModuleInfo, GetGroupName and Groups read that dictionary, so they need BuildIndex or Merge to
 * have run; the other lookups search the collections directly.
 */
using WelraTro.Reporting;
using WelraTro.Reporting.Expressions;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Reporting.Rql;
using WelraTro.Toolkit;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace WelraTro.ReportDesigner.Shared.ViewModels.Windows
{
    public class MetaInfo : IModuleInfoProvider, IFilterGroupResolver
    {
        /// <summary>
        /// Null until BuildIndex runs. Its keys are module unique names and group names in one
        /// shared key space.
        /// </summary>
        private ModuleMap _moduleMap;

        #region Public Properties

        public ModuleNodeCollection Modules { get; set; }
        public ExpressionSetNodeCollection Expressions { get; set; }
        public KpiSetNodeCollection Kpis { get; set; }
        public ItemNodeCollection Parameters { get; set; }
        public ItemNodeCollection Functions { get; set; }
        public ModuleNodeCollection AccessModules { get; set; }
        public ItemNodeCollection DrillToDefinitions { get; set; }
        public TreeDimensionInfoCollection DimensionTrees { get; set; }
        public List<MetaParameterInfo> MetaParameterInfoList { get; set; }
        public System.Guid ModelId { get; set; }

        private string _modelVersion;
        /// <summary>
        /// An unset or empty value reads as "1.0". Because Merge copies through this getter,
        /// merging an instance without a version stores "1.0".
        /// </summary>
        public string ModelVersion
        {
            get { return string.IsNullOrEmpty(_modelVersion) ? "1.0" : _modelVersion; }
            set { _modelVersion = value; }
        }

        private string _compatVersion;
        /// <summary>
        /// Like ModelVersion, an unset or empty value reads as "1.0".
        /// </summary>
        public string CompatibilityVersion
        {
            get { return string.IsNullOrEmpty(_compatVersion) ? "1.0" : _compatVersion; }
            set { _compatVersion = value; }
        }

        public string Company { get; set; }
        public string CompanyName { get; set; }
        public string Dictionary { get; set; }
        public TermDictionaryViewCollection Dictionaries { get; set; }
        public AttributeInfo PeriodDimension { get; set; }
        public AttributeInfo AccountDimension { get; set; }

        private ModuleNode[] _storageDimensions;
        /// <summary>
        /// Built from Modules on first read and then cached, so later changes to Modules, including
        /// those made by Merge, do not refresh it. While Modules is null it stays null and is tried
        /// again on the next read.
        /// </summary>
        public ModuleNode[] StorageDimensions
        {
            get => _storageDimensions ?? (_storageDimensions = this.Modules
                       ?.OfType<ModuleNode>()
                       .SelectMany(mod => ((ModuleNode)mod).GetStorageDimensions())
                       .ToArray());
        }

        /// <summary>
        /// Says which sections this instance carries. Merge ORs in the incoming flags and uses them
        /// to decide which sections to replace.
        /// </summary>
        public MetaInfoTypes TypesContained { get; set; }

        #endregion
        #region Public Methods

        /// <summary>
        /// The selected collections are assigned by reference to a new instance; the Modules flag
        /// also brings the account dimension, period dimension and dimension trees. Company,
        /// dictionary, model id and versions stay at their defaults, so versions read as "1.0", and
        /// no index is built. For example, GetSubset(Modules | KPIs) fills modules, the two
        /// dimensions, trees and Kpis, and leaves everything else null.
        /// </summary>
        public MetaInfo GetSubset(MetaInfoTypes types)
        {
            var result = new MetaInfo() { TypesContained = types };
            if (types.HasFlag(MetaInfoTypes.Modules))
            {
                result.Modules = this.Modules;
                result.AccountDimension = this.AccountDimension;
                result.PeriodDimension = this.PeriodDimension;
                result.DimensionTrees = this.DimensionTrees;
            }

            if (types.HasFlag(MetaInfoTypes.Parameters))
            {
                result.Parameters = this.Parameters;
            }

            if (types.HasFlag(MetaInfoTypes.Functions))
            {
                result.Functions = this.Functions;
            }

            if (types.HasFlag(MetaInfoTypes.AccessModules))
            {
                result.AccessModules = this.AccessModules;
            }

            if (types.HasFlag(MetaInfoTypes.DrillToDefinitions))
            {
                result.DrillToDefinitions = this.DrillToDefinitions;
            }

            if (types.HasFlag(MetaInfoTypes.Expressions))
            {
                result.Expressions = this.Expressions;
            }

            if (types.HasFlag(MetaInfoTypes.KPIs))
            {
                result.Kpis = this.Kpis;
            }

            return result;
        }

        /// <summary>
        /// The company, dictionary, model id and version fields are always overwritten, even with
        /// null. Sections are replaced only when their flag is set on mergeInfo. TypesContained
        /// only gains flags here and never loses any.
        /// </summary>
        public void Merge(MetaInfo mergeInfo)
        {
            if (mergeInfo == null)
            {
                return; // nothing to do...
            }

            this.Company = mergeInfo.Company;
            this.CompanyName = mergeInfo.CompanyName;
            this.Dictionary = mergeInfo.Dictionary;
            this.Dictionaries = mergeInfo.Dictionaries;
            this.ModelId = mergeInfo.ModelId;
            this.ModelVersion = mergeInfo.ModelVersion;
            this.CompatibilityVersion = mergeInfo.CompatibilityVersion;
            this.TypesContained |= mergeInfo.TypesContained;

            // A rebuild is needed when no index exists yet or when modules are replaced below.
            // Merging only expressions into an instance that is already indexed keeps the existing
            // map.
            bool rebuildIndex = _moduleMap == null;
            if (mergeInfo.TypesContained.HasFlag(MetaInfoTypes.Modules))
            {
                this.AccountDimension = mergeInfo.AccountDimension;
                this.PeriodDimension = mergeInfo.PeriodDimension;
                this.Modules = mergeInfo.Modules;
                this.DimensionTrees = mergeInfo.DimensionTrees;
                // The meta parameter list travels with the modules and is not governed by a flag
                // of its own.
                this.MetaParameterInfoList = mergeInfo.MetaParameterInfoList;

                rebuildIndex = true;
            }

            if (mergeInfo.TypesContained.HasFlag(MetaInfoTypes.Expressions))
            {
                this.Expressions = mergeInfo.Expressions;
            }

            if (mergeInfo.TypesContained.HasFlag(MetaInfoTypes.KPIs))
            {
                this.Kpis = mergeInfo.Kpis;
            }

            if (mergeInfo.TypesContained.HasFlag(MetaInfoTypes.Parameters))
            {
                this.Parameters = mergeInfo.Parameters;
            }

            if (mergeInfo.TypesContained.HasFlag(MetaInfoTypes.Functions))
            {
                this.Functions = mergeInfo.Functions;
            }

            if (mergeInfo.TypesContained.HasFlag(MetaInfoTypes.AccessModules))
            {
                this.AccessModules = mergeInfo.AccessModules;
            }

            if (mergeInfo.TypesContained.HasFlag(MetaInfoTypes.DrillToDefinitions))
            {
                this.DrillToDefinitions = mergeInfo.DrillToDefinitions;
            }

            if (rebuildIndex)
            {
                this.BuildIndex();
            }
        }

        #endregion
        #region Index Builders (Private inner class)

        /// <summary>
        /// Pairs a node with the group it reports under. GroupName is mutable because IndexModules
        /// may reassign it when the same unique name appears again under another group.
        /// GroupIsFactSet marks entries first added from an attribute whose parent is a fact set.
        /// </summary>
        private class ModuleMapEntry
        {
            public readonly ModuleNode ModuleNode;
            public string GroupName;
            internal bool GroupIsFactSet;
            public ModuleMapEntry(ModuleNode node, string group)
            {
                this.GroupName = group;
                this.ModuleNode = node;
            }

            public override string ToString()
            {
                return this.ModuleNode?.ToString() + " - Group: " + this.GroupName;
            }
        }

        /// <summary>
        /// Uses the default string comparer, so keys are matched case-sensitively.
        /// </summary>
        private class ModuleMap : Dictionary<string, ModuleMapEntry>
        {
            public ModuleMap(int capacity) : base(capacity)
            {

            }
        }

        /// <summary>
        /// Builds a internal lookup table for later use in this class.
        /// This index specifically supports the GetModuleInfo(attributeInfo) method 
        /// and contains a mapping for the UniqueName of FactAttributeInfo items to a ModuleInfo object.
        /// It also supports the GetGroupName(attributeInfo) method.
        /// </summary>
        public void BuildIndex()
        {
            var timer = Stopwatch.StartNew();

            // A new map replaces the old one on each call, so entries from replaced modules drop
            // out; 1024 is only the starting capacity.
            _moduleMap = new ModuleMap(1024);

            if (this.Modules != null)
            {
                IndexModules(this.Modules);
            }

            Logger.Performance.LogInfo(StringUtils.ToString(timer));
            Logger.Global.LogInfo("Index contains {0} unique names.", _moduleMap.Count);
        }

        /// <summary>
        /// A recursive depth-first walk. Each node that is neither Tree nor Undefined is indexed
        /// under its unique name with its fact group, and its own group name gets an entry if one
        /// is missing. Skipped nodes still have their children walked.
        /// </summary>
        private void IndexModules(IEnumerable<ItemNode> modules)
        {
            foreach (ModuleNode module in modules)
            {
                if (module.Type != ModuleInfoType.Tree && module.Type != ModuleInfoType.Undefined)
                {
                    string uniqueName = module.UniqueName;
                    // The dimension name is used when it is set; otherwise the node's name is
                    // used.
                    string groupName = this.GetGroupNameString(module.Info);
                    string factGroupName = null;
                    bool isFactSetDurationAttribute = false;
                    // Fact attributes and fact sets are their own fact group. An attribute takes
                    // the group of its parent, looking past one Tree level, and is flagged when
                    // that parent is a fact set. Other types leave factGroupName null.
                    switch (module.Type)
                    {
                        case ModuleInfoType.FactAttribute:
                        case ModuleInfoType.FactSet:
                            factGroupName = groupName;
                            break;

                        case ModuleInfoType.Attribute:
                            var parent = (ModuleNode)module.Parent;
                            if (parent.Type == ModuleInfoType.Tree)
                            {
                                parent = (ModuleNode)parent.Parent;
                            }

                            if (parent.Type == ModuleInfoType.FactSet)
                            {
                                isFactSetDurationAttribute = true;
                            }

                            factGroupName = this.GetGroupNameString(parent.Info);
                            break;

                    }

                    // A repeated unique name keeps its first node, and only its group can change,
                    // and only when both of the new groups differ from the stored one. Example:
                    // stored "Sales" with GroupIsFactSet true; a plain attribute then arrives with
                    // groupName "Customer" and factGroupName "Orders", so the stored group becomes
                    // "Orders". A fact-set attribute would set "Customer" instead, and only when
                    // the stored entry is flagged.
                    if (_moduleMap.ContainsKey(uniqueName))
                    {
                        var existing = _moduleMap[uniqueName];
                        if (existing.GroupName != factGroupName && existing.GroupName != groupName)
                        {
                            if (isFactSetDurationAttribute)
                            {
                                if (existing.GroupIsFactSet)
                                {
                                    existing.GroupName = groupName;
                                }
                            }
                            else
                            {
                                existing.GroupName = existing.GroupIsFactSet ? factGroupName : groupName;
                            }
                        }
                    }
                    else
                    {
                        // factGroupName is null for node types the switch does not handle, so
                        // those entries have no group.
                        _moduleMap.Add(uniqueName, new ModuleMapEntry(module, factGroupName) { GroupIsFactSet = isFactSetDurationAttribute });
                    }

                    // Because group names share the key space with unique names, an existing key
                    // is left untouched. Otherwise a new FactAttribute node is added, named after
                    // the group and carrying this module's display name; this is the entry that
                    // GetGroupName's dimension-name fallback finds.
                    if (!_moduleMap.ContainsKey(groupName))
                    {
                        _moduleMap.Add(groupName, new ModuleMapEntry(new ModuleNode(groupName, module.GetDisplayName(), ModuleInfoType.FactAttribute), groupName));
                    }
                }

                // Children are walked whether or not this node was indexed.
                if (module.HasChildren)
                {
                    IndexModules(module.Nodes);
                }
            }
        }

        private string GetGroupNameString(ModuleInfo info)
        {
            return string.IsNullOrEmpty(info.DimensionName) ? info.Name : info.DimensionName;
        }
        #endregion
        #region Dimension/Info lookup functions

        /// <summary>
        /// Matching is by dimension name, so any attribute of the account dimension counts. Returns
        /// false when no account dimension is set.
        /// </summary>
        public bool IsAccountDimension(AttributeInfo info)
        {
            return this.AccountDimension != null && this.AccountDimension.DimensionName == info.DimensionName;
        }

        public bool IsPeriodDimension(AttributeInfo info)
        {
            return this.PeriodDimension != null && this.PeriodDimension.DimensionName == info.DimensionName;
        }

        /// <summary>
        /// Only the exact period attribute matches, compared by unique name; IsPeriodDimension
        /// accepts any attribute of that dimension.
        /// </summary>
        public bool IsPeriodAttribute(AttributeInfo info)
        {
            return this.PeriodDimension != null && this.PeriodDimension.UniqueName == info.UniqueName;
        }

        /// <summary>
        /// Returns false when no dimension trees are loaded.
        /// </summary>
        public bool IsTreeDimension(AttributeInfo info)
        {
            return this.DimensionTrees?.Any(dt => dt.TreeDimensionAttribute.DimensionName == info.DimensionName) ?? false;
        }

        /// <summary>
        /// The period dimension does not have a hierarchy to translate it to AttributeInfo so it has to be manually mapped to a ModuleInfo object.
        /// </summary>
        public ModuleInfo GetPeriodInfo()
        {
            // This goes through the index, so it returns null until BuildIndex has run over
            // modules that contain the period attribute.
            return this.GetModuleInfo(this.PeriodDimension.UniqueName);
        }

        public ModuleInfo GetAccountInfo()
        {
            return this.GetModuleInfo(this.AccountDimension.UniqueName);
        }

        public ModuleInfo GetKpiInfo(string uniqueName)
        {
            // Returns null when no matching KPI node is found.
            return this.GetKpiNode(uniqueName)?.Info;
        }

        /// <summary>
        /// Gets a reference to a ModuleNode object that describes the Kpi node corresponding to the unique name supplied.
        /// </summary>
        /// <param name="uniqueName">The unique name.</param>
        /// <returns>The ModuleNode or null if the unique name has not been defined in this MetaInfo object.</returns>
        public ModuleNode GetKpiNode(string uniqueName)
        {
            // For "Sales.Margin" the parts are "Sales" and "Margin". The set named "Sales" is
            // searched for a node whose Name equals the whole "Sales.Margin", and "A.B.C" would
            // likewise search set "A" for "A.B.C". SingleOrDefault throws when more than one set
            // or node matches.
            var kpiNameParts = uniqueName.Split('.');
            if (kpiNameParts.Length < 2)
            {
                return null; // need at least two parts - namely setname.kpiname.
            }

            // The as cast gives null when the matching node is not a ModuleNode.
            return this.Kpis.SingleOrDefault(k => k.Name == kpiNameParts[0])?.Nodes.SingleOrDefault(k => k.Name == uniqueName) as ModuleNode;
        }

        public ExpressionNode GetExpressionNode(string nodePath)
        {
            // The path is parsed into a set name and an expression name; an empty parse result
            // returns null.
            var nodeRef = ExpressionPath.Parse(nodePath);
            if (!nodeRef.IsEmpty)
            {
                return GetExpressionNode(nodeRef.ExpressionSetName, nodeRef.ExpressionName);
            }

            return null;
        }

        public ExpressionNode GetExpressionNode(string setName, string nodeName)
        {
            return this.Expressions.Find(setName, nodeName);
        }

        /// <summary>
        /// Only expression references are resolved. A null reference throws ArgumentNullException
        /// and any other reference type throws ApplicationException.
        /// </summary>
        public IExpressionContainer GetExpressionContainer(NodeReference reference)
        {
            if (reference == null)
            {
                throw new System.ArgumentNullException(nameof(reference));
            }

            if (reference.Type == NodeReferenceType.Expressions)
            {
                return this.GetExpressionNode(reference.Path);
            }

            throw new System.ApplicationException($"Filter type {reference.Type} not impelemented.");
        }

        public ModuleInfo GetModuleInfo(AttributeInfo att)
        {
            return GetModuleInfo(att.UniqueName);
        }

        public ModuleInfo GetModuleInfo(string uniqueName)
        {
            return this.GetModuleNode(uniqueName)?.Info;
        }

        public ModuleNode GetModuleNode(string uniqueName)
        {
            // Checking for null first returns null instead of letting ContainsKey throw on a null
            // key.
            if (uniqueName != null && _moduleMap.ContainsKey(uniqueName))
            {
                return _moduleMap[uniqueName].ModuleNode;
            }

            return null;
        }


        /// <summary>
        /// The lookup tries the attribute's unique name, then its dimension name, and finally falls
        /// back to the unique name itself. The dimension-name step finds the group entries that
        /// IndexModules adds. For example, an unindexed attribute Customer.Region whose dimension
        /// Customer was indexed as a group returns that entry's group, normally "Customer".
        /// </summary>
        public string GetGroupName(AttributeInfo att)
        {
            // first try the unique name
            if (_moduleMap.ContainsKey(att.UniqueName))
            {
                return _moduleMap[att.UniqueName].GroupName;
            }

            // then try the dimension name
            if (_moduleMap.ContainsKey(att.DimensionName))
            {
                return _moduleMap[att.DimensionName].GroupName;
            }

            // last resort - just the name
            return att.UniqueName;
        }

        public System.Collections.Generic.IEnumerable<KeyValuePair<string, string>> Groups
        {
            get
            {
                // Null before the index exists. Otherwise it is a deferred projection over the map
                // in place when the getter runs, pairing every key, whether a unique name or a
                // group key, with its group name.
                return _moduleMap?.Select(kvp => new KeyValuePair<string, string>(kvp.Key, kvp.Value.GroupName));
            }
        }

        /// <summary>
        /// Matches on the tree's own DimensionName, while GetTreeDimension matches on the dimension
        /// of its TreeDimensionAttribute. Both return the first match, or null when nothing matches
        /// or no trees are loaded.
        /// </summary>
        public TreeDimensionInfo MapTreeDimension(AttributeInfo info)
        {
            return this.DimensionTrees?.FirstOrDefault(dt => dt.DimensionName == info.DimensionName);
        }

        public TreeDimensionInfo GetTreeDimension(string dimensionName)
        {
            return this.DimensionTrees?.FirstOrDefault(dt => dt.TreeDimensionAttribute.DimensionName == dimensionName);
        }

        #endregion
    }
}
