/*
 * Query helpers over the meta model's dimensions and the links between them. GetLinkedDimensions
 * and FindLinkPaths walk Links depth-first through the private helpers GetLinked and
 * GetLinkedPathChildren, skipping links whose target is a Factset; each level lowers maxDepth by
 * one and stops descending at zero. The other methods pick out function expressions, output
 * expressions, foreign keys, detail attributes, tree headers and dimensions with parameters.
 */
namespace WelraTro.Framework.Meta
{
    using System.Collections.Generic;
    using System.Linq;
    using WelraTro.Meta;
    using WelraTro.Toolkit;

    public static class MetaModelExtensions
    {
        #region Function extensions

        public static IEnumerable<NameValueItem<string>> GetFunctionExpressions(this MetaModel model)
        {
            // Yields one pair per function definition, valued with its PeriodExpression; evaluated
            // lazily.
            return model.FunctionDefinitions.Select(f => new NameValueItem<string> { Name = f.Name, Value = f.PeriodExpression });
        }

        #endregion

        #region DimensionAttribute extensions

        public static string GetOutputExpression(this MetaDimension dim)
        {
            var pk = dim.GetSafeStorageId();
            // A plain SQL column becomes a bracketed reference with an empty leading part, so
            // storage id CustId gives [].[CustId]; any other formula type returns Formula
            // unchanged.
            return pk.FormulaType == FormulaType.SqlColumn ? string.Format("[].[{0}]", pk.Name) : pk.Formula;
        }

        #endregion

        #region MetaDimension extensions

        public static DimensionAttribute FindForeignKey(this MetaDimension baseDim, string dimensionName)
        {
            // First throws if no link targets dimensionName; a link without from-attributes gives
            // the default instead.
            return baseDim.Links.First(l => l.ToDimensionName == dimensionName).FromAttributes.FirstOrDefault();
        }

        public static IEnumerable<DimensionAttribute> GetDetailAttributes(this MetaDimension masterDimension)
        {
            var detailRelation = masterDimension.ReverseLinks.FirstOrDefault(l => l.FromDimension.DimensionType == DimensionType.Factset && l.FromDimension.CanStore);
            if (detailRelation == null)
            {
                return new DimensionAttribute[0];
            }

            // Keeps attributes with a positive LookupDisplay in ascending order: values 2, 0 and 1
            // yield the attributes with 1, then 2.
            return detailRelation.FromDimension.DimensionAttributes.Where(a => a.LookupDisplay > 0).OrderBy(a => a.LookupDisplay);
        }

        #endregion

        #region MetaModel extensions

        public static IList<MetaDimension> GetLinkedDimensions(this MetaModel model, IEnumerable<string> topDimensions, int maxDepth)
        {
            var linkedDimensions = new UniqueList<MetaDimension>();
            foreach (var dim in topDimensions)
            {
                var topDim = model.FindDimension(dim);
                // Names that FindDimension cannot resolve are skipped.
                if (topDim != null)
                {
                    GetLinked(topDim, linkedDimensions, maxDepth);
                }
            }

            return linkedDimensions;
        }

        /// <summary>
        /// Because the decrement comes first, maxDepth 1 adds only direct non-Factset targets, 2
        /// adds their targets too, and 0 or less still adds direct targets. There is no visited
        /// set, so cycles are cut off only by depth.
        /// </summary>
        private static void GetLinked(MetaDimension dim, UniqueList<MetaDimension> linkedDimensions, int maxDepth)
        {
            maxDepth--; // decrement maxDepth every time you call a method recursively

            foreach (var link in dim.Links)
            {
                if (link.ToDimension.DimensionType != DimensionType.Factset)
                {
                    linkedDimensions.Add(link.ToDimension);

                    if (maxDepth > 0)
                    {
                        GetLinked(link.ToDimension, linkedDimensions, maxDepth);
                    }
                }
            }
        }

        public static IEnumerable<IEnumerable<MetaDimension>> FindLinkPaths(this MetaModel model, MetaDimension sourceDimension, MetaDimension destinationDimension, int maxDepth)
        {
            // Every path begins with the source, so a direct link A to D yields A, D.
            var paths = new List<MetaDimension> { sourceDimension };
            return GetLinkedPathChildren(sourceDimension, destinationDimension, paths, maxDepth);
        }

        /// <summary>
        /// Matches the destination by Name, not reference. A path is recorded on reaching the
        /// destination, but the search goes on past it while depth remains, so with maxDepth 3 a
        /// cycle D, E, D also yields A, D, E, D. Each branch copies parentHierarchy, so sibling
        /// paths never share a list.
        /// </summary>
        private static List<List<MetaDimension>> GetLinkedPathChildren(MetaDimension currentDimension, MetaDimension destinationDimension, IList<MetaDimension> parentHierarchy, int maxDepth)
        {
            maxDepth--; // decrement maxDepth every time method is called recursively

            var returnList = new List<List<MetaDimension>>();

            foreach (var link in currentDimension.Links)
            {
                // for each link recursively find all paths using current link
                if (link.ToDimension.DimensionType != DimensionType.Factset)
                {
                    var pChildren = new List<MetaDimension>(parentHierarchy) { link.ToDimension };

                    // add current path to return list if appropriate
                    if (link.ToDimension.Name == destinationDimension.Name)
                    {
                        returnList.Add(pChildren);
                    }

                    if (maxDepth > 0)
                    {
                        // recursively find all acceptable paths using current link
                        var childPaths = GetLinkedPathChildren(link.ToDimension, destinationDimension, pChildren, maxDepth);

                        // add child returned paths to return list
                        returnList.AddRange(childPaths);
                    }
                }
            }

            // return only destination paths from method
            return returnList.Where(pList => pList.Last().Name == destinationDimension.Name).ToList();
        }

        #endregion

        /// <summary>
        /// Fails with an exception unless the dimension is a TreeDimension, has a TreeType.TreeId
        /// attribute, and has a link listing that attribute in FromAttributeNames, compared
        /// case-insensitively; that link's target is returned.
        /// </summary>
        public static MetaDimension GetTreeHeaderDimension(this MetaDimension treeDim)
        {
            if (treeDim.DimensionType != DimensionType.TreeDimension)
            {
                throw new System.ArgumentException("Dimension '" + treeDim.Name + "' is not a TreeDimension.", "treeDim");
            }

            DimensionAttribute treeIdAttribute = treeDim.DimensionAttributes.FirstOrDefault(i => i.TreeType == TreeType.TreeId);
            if (treeIdAttribute == null)
            {
                throw new System.ArgumentException("Dimension '" + treeDim.Name + "' is missing an TreeType.TreeId attribute.");
            }

            Link treeLink = treeDim.Links.FirstOrDefault(i => i.FromAttributeNames.Contains(treeIdAttribute.Name, System.StringComparison.InvariantCultureIgnoreCase));
            if (treeLink == null)
            {
                throw new MetaModelException("TreeDimension '" + treeDim.Name + "' is missing link to Tree Header.");
            }

            return treeLink.ToDimension;
        }

        public static IDictionary<string, MetaParameterCollection> GetParameterDimensions(this IEnumerable<MetaDimension> dimensions)
        {
            // Only dimensions with parameters are kept, keyed by Name, so a duplicate Name makes
            // ToDictionary throw; a projection that fails is logged and dropped.
            return dimensions.Where(dim => dim.Parameters.Count > 0).Select(dim =>
            {
                try
                {
                    return new { dim.Name, dim.Parameters };
                }
                catch
                {
                    Toolkit.Logger.Rql.LogInfo("Invalid CalsarixParameter in dimension " + dim.Name);
                    return null;
                }
            }).Where(i => i != null).ToDictionary(i => i.Name, i => i.Parameters);
        }
    }
}
