/*
 * View model that wraps one OrganizationItem together with its direct and full child lists, its
 * parent ids and parent infos, the users set on the item and its inherited users, plus flags for
 * the logged-in user's admin roles. It only holds state; whatever builds it decides how each list
 * and flag is filled. The debugger display shows the wrapped item's name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace WelraTro.Tenants
{
    [DebuggerDisplay("OrganizationItemInfo, Name={OrganizationItem.Name}")]
    public class OrganizationItemInfo
    {
        public OrganizationItem OrganizationItem { get; set; }
        public bool HasChildren { get; set; }
        public List<OrganizationItemInfo> DirectChildren { get; set; }
        public List<Guid> Parents { get; set; }
        public List<OrganizationItemInfo> AllParents { get; set; }
        public IEnumerable<OrganizationItemInfo> AllChildren { get; set; }
        public IEnumerable<OrganizationItemUser> InheritedOrganizationItemUsers { get; set; }
        public IEnumerable<OrganizationItemUser> OrganizationItemUsers { get; set; }

        public bool IsRoot { get; set; }
        public bool IsLoaded { get; set; }
        public bool LoggedInUserIsAdminOnCurrent { get; set; }
        public bool LoggedInUserIsInheritedAdmin { get; set; }
        public bool LoggedInUserIsCustomerAdmin { get; set; }
        public bool LoggedInUserIsGroupAdmin { get; set; }
        public bool LoggedInUserIsAdmin { get; set; }
    }
}
