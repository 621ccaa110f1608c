/*
 * Manages organization items. It creates and updates them, looks them up by id, id list, source id
 * or link id, checks existence and direct children, and deletes them. It also reads the hierarchy,
 * including the root, the items above a leaf, child items and tenant items. Some views are
 * returned as OrganizationItemInfo or as OrganizationItemLite lists rather than full items.
 */
using System;
using System.Collections.Generic;

namespace WelraTro.Tenants
{
	public interface IOrganizationService
	{
		void CreateOrganizationItem(OrganizationItem data);
		void UpdateOrganizationItem(OrganizationItem data);
		OrganizationItem GetOrganizationItemById(Guid id);
		IEnumerable<OrganizationItem> GetOrganizationItemsBySourceId(Guid sourceId);
		IEnumerable<OrganizationItem> GetOrganizationItemsBySourceIds(List<Guid> sourceIds);
		IEnumerable<OrganizationItemInfo> GetAllOrganizationItemsForUser();
		bool OrganizationItemExists(Guid organizationItemId);
		bool HasDirectChildItems(Guid parentId);
		void DeleteOrganizationItemById(Guid id);
		IEnumerable<OrganizationItem> GetOrganizationItemsByIds(IEnumerable<Guid> organisationItemIds);
		/// <summary>
		/// includeRoot defaults to true, so callers that want only the items below the root must
		/// pass false.
		/// </summary>
		IEnumerable<OrganizationItem> GetOrganizationItemTreeAboveNode(Guid leafOrganizationItemId, bool includeRoot = true);
        OrganizationItem GetRootOrganizationItem();
        IEnumerable<OrganizationItemInfo> GetRootOrganizationItemsForUser();
        /// <summary>
        /// Deleting the root and removing all items take no arguments, so their scope is fixed by
        /// the implementation.
        /// </summary>
        void DeleteRootOrganizationItem();
        void RemoveAllOrganizationItems();
        IEnumerable<OrganizationItem> GetAllCustomerOrgItems();
		List<OrganizationItemLite> GetChildItemsLite();
		/// <summary>
		/// Takes the parent id plus an optional totalTree of OrganizationItemInfo that defaults to
		/// null.
		/// </summary>
		IEnumerable<OrganizationItemInfo> GetChildTenantItems(Guid parentId, IEnumerable<OrganizationItemInfo> totalTree = null);
		IEnumerable<OrganizationItem> GetAllTenantItems(Guid tenantId);
		/// <summary>
		/// Works on an already built list of OrganizationItemInfo instead of loading items by id.
		/// </summary>
		IEnumerable<OrganizationItemInfo> GetTenantItems(List<OrganizationItemInfo> allItems);
        IEnumerable<OrganizationItem> GetGroupOrganizationItems();
        IEnumerable<OrganizationItemInfo> GetAdminStructureOnly();
        IEnumerable<OrganizationItem> GetOrganizationItemsByLinkId(Guid linkId);

        /// <summary>
        /// Takes one org item id and returns a bool.
        /// </summary>
        bool TenantExistsAnywhereElse(Guid orgItemId);
    }
}
