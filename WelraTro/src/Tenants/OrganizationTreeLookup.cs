/*
 * Indexes a flat list of organization tree rows by row id and by source id, then answers subtree
 * and ancestor questions in memory. The constructor builds both dictionaries in one pass and
 * remembers a row whose source type is "Customer". A parent-to-children lookup is built on the
 * first subtree query and reused afterwards, so the rows are treated as fixed once constructed.
 * Subtree queries walk down through that lookup. Ancestor queries turn the input ids into rows and
 * climb ParentId links in GetParentOrganizationTreeRows, where Filter decides which levels are
 * kept. Results are projected to row ids or source ids and deduplicated.
 */
using WelraTro.Toolkit.Collections.Generic;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelraTro.Tenants
{
    public class OrganizationTreeLookup
    {
        /// <summary>
        /// One tree node. Several rows may share a SourceId, and a row without a ParentId is a
        /// root.
        /// </summary>
        public class OrganizationTreeRow
        {
            public Guid Id { get; set; } 
            public Guid? ParentId { get; set; }
            public Guid SourceId { get; set; }
            public string SourceType { get; set; }
            public Guid CustomerId { get; set; }
        }
        /// <summary>
        /// Options for the ancestor walk. With every flag false, the starting rows and Customer
        /// rows are kept, and the walk stops before the first System-level parent.
        /// </summary>
        public class Filter
        {
            public bool IncludeSystemLevel { get; set; }
            public bool OnlyReturnDirectParent { get; set; }
            public bool ExcludeSelf { get; set; }
            public bool ExcludeCustomerLevel { get; set; }
        }
        private readonly Dictionary<Guid, OrganizationTreeRow> _rowsById = new Dictionary<Guid, OrganizationTreeRow>(2000);
        private readonly Dictionary<Guid, List<OrganizationTreeRow>> _rowsBySourceId = new Dictionary<Guid, List<OrganizationTreeRow>>(2000);
        /// <summary>
        /// The last row seen with source type "Customer", or null if there is none.
        /// </summary>
        private readonly OrganizationTreeRow _customerRow;
        /// <summary>
        /// Groups child ids by ParentId, with roots under Guid.Empty. It is built from _rowsById on
        /// first use.
        /// </summary>
        private readonly Lazy<ILookup<Guid, Guid>> _childIdsByParentId;

        public OrganizationTreeLookup(IEnumerable<OrganizationTreeRow> rows)
        {
            foreach (var row in rows)
            {
                // Add throws ArgumentException on a repeated row id, so row ids in the input must
                // be unique.
                _rowsById.Add(row.Id, row);

                List<OrganizationTreeRow> rowsForSource;
                if (!_rowsBySourceId.TryGetValue(row.SourceId, out rowsForSource))
                {
                    rowsForSource = new List<OrganizationTreeRow>();
                    _rowsBySourceId.Add(row.SourceId, rowsForSource);
                }
                rowsForSource.Add(row);

                // If several rows have this type, the last one wins.
                if (row.SourceType == "Customer")
                {
                    _customerRow = row;
                }
            }

            _childIdsByParentId = new Lazy<ILookup<Guid, Guid>>(() => _rowsById.ToLookup(r => r.Value.ParentId ?? Guid.Empty, r => r.Key));
        }

        public Guid GetCustomerOrganizationId()
        {
            // Throws NullReferenceException when no Customer row was supplied.
            return _customerRow.Id;
        }

        public Guid[] GetSystemLevelOrgItemIds()
        {
            return _rowsById.Values.Where(o => o.SourceType == "System").Select(o => o.Id).ToArray();
        }

        /// <summary>
        /// Skips System rows unless includeSystemLevel is set. A customer id that also appears on a
        /// non-System row is still returned through that row.
        /// </summary>
        public ICollection<Guid> GetAllCustomerIds(bool includeSystemLevel = false)
        {
            var seen = new HashSet<Guid>();

            foreach (OrganizationTreeRow org in _rowsById.Values)
            {
                if (!seen.Contains(org.CustomerId))
                {
                    if (org.SourceType != "System" || includeSystemLevel)
                    {
                        seen.Add(org.CustomerId);
                    }
                }
            }

            return seen;
        }

        /// <summary>
        /// Distinct is needed because expanding linked tenants can yield the same row more than
        /// once.
        /// </summary>
        public virtual IEnumerable<Guid> GetOrgIdsInSubtree(Guid organizationItemId, bool includeLinkedTenants = true)
        {
            return GetOrganizationSubTreeRows(organizationItemId, includeLinkedTenants).Select(r => r.Id).Distinct();
        }

        /// <summary>
        /// Only rows of source type "Tenant" count, and their SourceId is returned rather than the
        /// row Id.
        /// </summary>
        public virtual IEnumerable<Guid> GetTenantIdsInSubtree(Guid organizationItemId, bool includeLinkedTenants = true)
        {
            return GetOrganizationSubTreeRows(organizationItemId, includeLinkedTenants).Where(x => x.SourceType == "Tenant")
                .Select(r => r.SourceId).Distinct();
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown id. Otherwise it takes the ids that SubTree
        /// yields from the start row through the child lookup. Without linked tenants those rows
        /// are returned as they are. With linked tenants, each row is replaced by every row that
        /// shares its SourceId.
        /// </summary>
        public IEnumerable<OrganizationTreeRow> GetOrganizationSubTreeRows(Guid organizationItemId, bool includeLinkedTenants = true)
        {
            OrganizationTreeRow context;
            if (!_rowsById.TryGetValue(organizationItemId, out context))
            {
                throw new KeyNotFoundException();
            }

            if (!includeLinkedTenants)
            {
                return _childIdsByParentId.Value.SubTree(context.Id).Select(id => _rowsById[id]);
            }

            // For example, if the subtree reaches row A with SourceId S, and row B elsewhere in
            // the tree also has SourceId S, then B is returned too, even though it lies outside
            // the subtree.
            IEnumerable<Guid> sourceIds = _childIdsByParentId.Value.SubTree(context.Id).Select(id => _rowsById[id].SourceId);
            return GetOrgItemsRowsFromSourceIds(sourceIds);
        }

        public OrganizationTreeRow GetOrganizationTreeRow(Guid organizationItemId)
        {
            OrganizationTreeRow context;
            if (!_rowsById.TryGetValue(organizationItemId, out context))
            {
                throw new KeyNotFoundException();
            }
            return context;
        }

        public IEnumerable<Guid> GetAncestorContextIdsFromSourceId(Guid sourceId, Filter filter = null)
        {
            return GetAncestorContextIdsFromSourceId(new Guid[] { sourceId }, filter);
        }

        /// <summary>
        /// "Context" ids here are the SourceIds of the ancestor rows. The GetAncestorIds methods
        /// return row ids instead.
        /// </summary>
        public IEnumerable<Guid> GetAncestorContextIdsFromSourceId(IEnumerable<Guid> sourceIds, Filter filter = null)
        {
            if (filter == null)
            {
                filter = new Filter();
            }

            var items = GetOrgItemsRowsFromSourceIds(sourceIds);
            return GetParentOrganizationTreeRows(items, filter).Values.Select(r => r.SourceId).Distinct();
        }

        public virtual IEnumerable<Guid> GetAncestorIdsFromSourceId(Guid sourceId, Filter filter = null)
        {
            return GetAncestorIdsFromSourceIds(new Guid[] { sourceId }, filter);
        }

        /// <summary>
        /// Starts from every row that carries one of the given source ids and returns ancestor row
        /// ids.
        /// </summary>
        public IEnumerable<Guid> GetAncestorIdsFromSourceIds(IEnumerable<Guid> sourceIds, Filter filter = null)
        {
            if (filter == null)
            {
                filter = new Filter();
            }

            var items = GetOrgItemsRowsFromSourceIds(sourceIds);
            return GetParentOrganizationTreeRows(items, filter).Values.Select(r => r.Id).Distinct();
        }

        /// <summary>
        /// Starts from the rows with the given row ids and ignores unknown ids.
        /// </summary>
        public virtual IEnumerable<Guid> GetAncestorIdsFromOrganizationItemIds(IEnumerable<Guid> ids, Filter filter = null)
        {
            if (filter == null)
            {
                filter = new Filter();
            }

            var items = GetOrgItemsRowsFromOrganizationItemIds(ids);
            return GetParentOrganizationTreeRows(items, filter).Values.Select(r => r.Id).Distinct();
        }

        public IEnumerable<Guid> GetAncestorContextIdsFromOrganizationItemIds(IEnumerable<Guid> ids, Filter filter = null)
        {
            if (filter == null)
            {
                filter = new Filter();
            }

            var items = GetOrgItemsRowsFromOrganizationItemIds(ids);
            return GetParentOrganizationTreeRows(items, filter).Values.Select(r => r.SourceId).Distinct();
        }

        /// <summary>
        /// Unknown source ids are skipped. A source id given twice adds its rows twice, which the
        /// caller's dictionary or Distinct later collapses.
        /// </summary>
        public List<OrganizationTreeRow> GetOrgItemsRowsFromSourceIds(IEnumerable<Guid> sourceIds)
        {
            var retVal = new List<OrganizationTreeRow>();

            foreach (Guid id in sourceIds)
            {
                List<OrganizationTreeRow> foundItems;
                if (_rowsBySourceId.TryGetValue(id, out foundItems))
                {
                    retVal.AddRange(foundItems);
                }
            }

            return retVal;
        }

        /// <summary>
        /// A lazy iterator that skips unknown ids. The caller materializes it once with ToList.
        /// </summary>
        IEnumerable<OrganizationTreeRow> GetOrgItemsRowsFromOrganizationItemIds(IEnumerable<Guid> ids)
        {
            foreach (Guid id in ids)
            {
                OrganizationTreeRow foundItem;
                if (_rowsById.TryGetValue(id, out foundItem))
                {
                    yield return foundItem;
                }
            }
        }

        /// <summary>
        /// Returns ancestor rows keyed by row id, so a row reached from several starting rows
        /// appears only once.
        /// </summary>
        Dictionary<Guid, OrganizationTreeRow> GetParentOrganizationTreeRows(IEnumerable<OrganizationTreeRow> orgItemList, Filter filter)
        {
            var rowsToProcess = orgItemList.ToList();
            var ancestors = new Dictionary<Guid, OrganizationTreeRow>();

            HashSet<Guid> seenIds = null;
            if (filter.ExcludeSelf)
            {
                // Records the starting ids so they are left out of the result. A starting row that
                // is also an ancestor of another starting row is left out as well.
                seenIds = rowsToProcess.Select(x => x.Id).ToHashSet();
            }

            // Looks one level up only. It returns parents and never the starting rows unless they
            // are parents themselves, and it applies the System and Customer rules to each parent.
            if (filter.OnlyReturnDirectParent)
            {
                foreach (var row in rowsToProcess)
                {
                    if (row.ParentId != null)
                    {
                        OrganizationTreeRow parentRow;
                        if (_rowsById.TryGetValue(row.ParentId.Value, out parentRow))
                        {
                            if ((filter.IncludeSystemLevel || parentRow.SourceType != "System"))
                            {
                                if (!filter.ExcludeCustomerLevel || parentRow.SourceType != "Customer")
                                {
                                    if (!filter.ExcludeSelf || seenIds == null || !seenIds.Contains(parentRow.Id))
                                    {
                                        ancestors[parentRow.Id] = parentRow;
                                    }
                                }
                            }
                        }
                    }
                }

                return ancestors;
            }

            // Each start row climbs until it reaches a root, a parent id missing from the index, a
            // System parent while IncludeSystemLevel is false, or a row already collected, whose
            // ancestors have then already been walked.
            foreach (var treeRow in rowsToProcess)
            {
                var ancestorRow = treeRow;
                while (ancestorRow != null)
                {
                    if (!ancestors.ContainsKey(ancestorRow.Id))
                    {
                        if (!filter.ExcludeSelf || seenIds == null || !seenIds.Contains(ancestorRow.Id))
                        {
                            // An excluded Customer row is not returned, but the walk still
                            // continues past it to its parent.
                            if (!filter.ExcludeCustomerLevel || ancestorRow.SourceType != "Customer")
                            {
                                ancestors.Add(ancestorRow.Id, ancestorRow);
                            }
                        }

                        if (ancestorRow.ParentId != null)
                        {
                            OrganizationTreeRow parentRow;
                            // When the parent id is not in the index, the walk ends here.
                            if (_rowsById.TryGetValue(ancestorRow.ParentId.Value, out parentRow))
                            {
                                // For example, with the chain Team -> Customer -> System and a
                                // default Filter, the walk from Team returns Team and Customer and
                                // stops before System. With IncludeSystemLevel set, it also
                                // returns the System row.
                                if (!filter.IncludeSystemLevel && parentRow.SourceType == "System")
                                {
                                    ancestorRow = null;
                                }
                                else
                                {
                                    ancestorRow = parentRow;
                                }
                            }
                            else
                            {
                                ancestorRow = null;
                            }
                        }
                        else
                        {
                            ancestorRow = null;
                        }
                    }
                    else
                    {
                        ancestorRow = null;
                    }
                }
            }

            return ancestors;
        }
    }
}
