using WelraTro.Toolkit.Collections.Generic;
using WelraTro.Toolkit.Security;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.ActiveDirectory;
using System.Linq;
using System.Security.Principal;


namespace WelraTro.Toolkit
{
    public static class ADUtils
    {
        /// <summary>
        /// Check if the windows account exists
        /// </summary>
        /// <param name="accountName">e.g. administrator </param>
        /// <returns></returns>
        public static bool WindowsAccountExists(string accountName)
        {
            try
            {
                // Only IdentityNotMappedException means the account does not exist. Any other
                // failure propagates to the caller.
                var sid = (SecurityIdentifier)new NTAccount(accountName).Translate(typeof(SecurityIdentifier));
                return true;
            }
            catch (IdentityNotMappedException)
            {
            }
            return false;
        }

        /// <summary>
        /// Fetches the fully qualified domain name of the windows account 
        /// </summary>
        /// <param name="cred">credential</param> 
        /// <returns></returns>
        public static UserCredentials FullyQualified(this UserCredentials cred)
        {
            // Only the domain is rewritten. User, password and UserId are carried over as they
            // are.
            return new UserCredentials(domain: GetQualifiedDomainName(cred.Domain), user: cred.User, password: cred.Password) { UserId = cred.UserId };
        }

        /// <summary>
        /// Determines the names of the domains in the Active Directory forest the machine is connected to
        /// </summary>
        /// <returns></returns>
        public static List<string> GetDomainNames()
        {
            List<string> result = new List<string>();

            try
            {
                using (Forest currentForest = Forest.GetCurrentForest())
                {
                    // If enumeration fails partway, the names already added are kept and the
                    // fallback below is skipped.
                    foreach (var localdomain in currentForest.Domains)
                    {
                        result.Add(((Domain)localdomain).Name);
                        ((Domain)localdomain).Dispose();
                    }
                }
            }
            catch{ }

            // If no forest can be read, the list holds only the current user's domain name.
            if (result.Count == 0)
                result.Add(Environment.UserDomainName);

            return result;
        }

        /// <summary>
        /// Determines the fully qualified domain name and user name of the current user
        /// </summary>
        /// <returns>e.g. mydomain.com\administrator</returns>
        public static string GetQualifiedDomainUser()
        {
            return GetQualifiedDomainUser(Environment.UserDomainName, Environment.UserName);
        }

        /// <summary>
        /// Determines the fully qualified domain name of a user e.g. mydomain.com\administrator
        /// </summary>
        /// <param name="userDomain">the domain user you want a fully qualified domain name of</param>
        /// <returns>e.g. mydomain.com\administrator, or userDomain unchanged when it is not a Windows user</returns>
        public static string GetQualifiedDomainUser(string userDomain)
        {
            var domain = new UserCredentials(userDomain);

            // Input that UserCredentials does not mark as a Windows user is returned unchanged.
            return (domain.IsWindowsUser) ? GetQualifiedDomainUser(domain.Domain, domain.User) : userDomain;
        }

        /// <summary>
        /// Determines the fully qualified domain name of a user e.g. mydomain.com\administrator
        /// </summary>
        /// <param name="domainName">the domain name you want a fully qualified domain name of</param>
        /// <returns>e.g. mydomain.com\administrator</returns>
        public static string GetQualifiedDomainUser(string domainName, string userName)
        {
            // Example: "MYDOMAIN" and "administrator" give "mydomain.com\administrator".
            return GetQualifiedDomainName(domainName) + @"\" + userName;
        }


        /// <summary>
        /// Determines the fully qualified name of the domain; a machine name is returned unchanged
        /// </summary>
        /// <returns>e.g. mydomain.com</returns>
        public static string GetQualifiedDomainName(string domainName)
        {
            var result = domainName;
            // A machine name is returned as given. A failed lookup is logged and also returns the
            // input unchanged.
            if (domainName.ToUpper() != Environment.MachineName.ToUpper())
            {
                try
                {
                    var context = new DirectoryContext(DirectoryContextType.Domain, domainName);
                    var domain = Domain.GetDomain(context);
                    result = domain.Name;
                }
                catch (Exception ex)
                {
                    Logger.Global.LogWarning("Could not get Qualified Domain Name for domain '{0}'", ex, domainName);
                }
            }
            return result;
        }

        /// <summary>
        /// For an AD group, find all the members of that group and their respective members, and optionally include groups and users
        /// </summary>
        /// <param name="domain">The domain this group belongs to</param>
        /// <param name="adGroup">The group to lookup</param>
        /// <param name="includeGroups">Should the lookup occur for child groups</param>
        /// <param name="includeUsers">Should the lookup occur for child users</param>
        public static IEnumerable<ADUserInfo> ResolveMembersOfGroup(string domain, ADUserInfo adGroup, bool includeGroups = true, bool includeUsers = true)
        {
            return ResolveMembersOfGroup(domain, adGroup, includeGroups, includeUsers, new HashSet<string>(StringComparer.OrdinalIgnoreCase));
        }

        private static IEnumerable<ADUserInfo> ResolveMembersOfGroup(string domain, ADUserInfo adGroup, bool includeGroups, bool includeUsers, HashSet<string> path)
        {
            // Get all the members of the group
            var members = ADUtils.GetMembersOfGroup(domain, adGroup.Name);

            // This is a lazy iterator: each nested group triggers its own lookup only when
            // enumeration reaches it. A member reached through several groups is yielded once per
            // path.
            foreach (var member in members)
            {
                if (member.IsUser)
                {
                    if (includeUsers)
                        yield return member;
                }
                else
                {
                    // Groups are recursed into even when they are not themselves yielded. Anything
                    // that is not a user counts as a group here.
                    if (includeGroups)
                        yield return member;

                    if (!path.Contains(member.Name))
                        foreach (var child in ResolveMembersOfGroup(domain, member, includeGroups, includeUsers, new HashSet<string>(path, StringComparer.OrdinalIgnoreCase) { member.Name }))
                            yield return child;
                }
            }
        }

        /// <summary>
        /// Gets a list of (optionally groups and users) member of a specify AD group within domain\machine.
        /// </summary>
        /// <param name="domain">Either the name of a machine or a domain</param>
        /// <param name="groupName">The group to list members for</param>
        /// <param name="includeGroups"></param>
        /// <param name="includeUsers"></param>
        /// <returns></returns>
        public static List<ADUserInfo> GetMembersOfGroup(string domain, string groupName, bool includeGroups = true, bool includeUsers = true)
        {
            List<ADUserInfo> result = new List<ADUserInfo>();
            // FindByIdentity returns null for an unknown group, which gives an empty list.
            var group = GroupPrincipal.FindByIdentity(GetContext(domain), groupName);
            if (group != null)
            {
                // This will return machine users as well as local domain users etc
                foreach (Principal item in group.GetMembers())
                {
                    // Computer principals and other principal types match neither test and are
                    // left out.
                    if (includeGroups == true && item is GroupPrincipal)
                        result.Add(GetADUserInfo(item));
                    if (includeUsers == true && item is UserPrincipal)
                        result.Add(GetADUserInfo(item));
                }
            }
            // false sorts before true, so groups come first and users follow, each ordered by
            // display name.
            return result.OrderBy(u => u.IsUser).ThenBy(u => u.DisplayName).ToList();
        }

        /// <summary>
        /// Find the groups on the specified domain library and optionally include the users to the results
        /// </summary>
        /// <param name="domain">the domain to search within</param>
        /// <param name="searchFilter">If null, then all groups and users will be returned</param>
        /// <param name="exactMatch">True to match the filter exactly, False to match any name containing it</param>
        /// <param name="includeGroups"></param>
        /// <param name="includeUsers"></param>
        /// <returns></returns>
        public static List<ADUserInfo> FindMembersInDomain(string domain, string searchFilter = null, bool exactMatch = false, bool includeGroups = true, bool includeUsers = true)
        {
            var result = new List<ADUserInfo>();
            var context = GetContext(domain);
            // Example: "adm" becomes "*adm*" unless exactMatch is set. A null or whitespace-only
            // filter lists everything.
            var search = (string.IsNullOrWhiteSpace(searchFilter)) ? null : (exactMatch == true) ?  searchFilter : "*" + searchFilter + "*";
            if (includeGroups == true)
            {
                if (search == null)
                {
                    result.AddRange(ADUtils.FindAll(new GroupPrincipal(context)));
                }
                else
                {
                    result.AddRange(ADUtils.FindAll(new GroupPrincipal(context) { SamAccountName = search }));
                    // Groups are matched by display name only in a domain context. On a machine,
                    // only the account name is searched.
                    if(context.ContextType == ContextType.Domain)
                        result.AddRange(ADUtils.FindAll(new GroupPrincipal(context) { DisplayName = search }));
                }
            }
            if (includeUsers == true)
            {
                if (search == null)
                {
                    result.AddRange(ADUtils.FindAll(new UserPrincipal(context)));
                }
                else
                {
                    result.AddRange(ADUtils.FindAll(new UserPrincipal(context) { SamAccountName = search }));
                    result.AddRange(ADUtils.FindAll(new UserPrincipal(context) { DisplayName = search }));
                }
            }
            // The account-name and display-name searches can return the same principal, so
            // filtered results are reduced to one entry per Name.
            var data = (search == null) ? result : result.Distinct(u => u.Name);
            return data.OrderBy(u => u.IsUser).ThenBy(u => u.DisplayName).ToList();
        }

        static PrincipalContext GetContext(string machineOrDomain)
        {
            // Only this machine's own name (ignoring case) selects the local store. Every other
            // name is treated as a domain.
            return (machineOrDomain.Equals(Environment.MachineName, StringComparison.InvariantCultureIgnoreCase))
                        ? new PrincipalContext(ContextType.Machine, machineOrDomain)
                        : new PrincipalContext(ContextType.Domain, machineOrDomain);
        }

        /// <summary>
        /// Properties set on the prototype act as query-by-example filters. The search runs lazily,
        /// only when the result is enumerated.
        /// </summary>
        static IEnumerable<ADUserInfo> FindAll(Principal prototype)
        {
            var ps = new PrincipalSearcher(prototype);
            foreach (var item in ps.FindAll())
                yield return GetADUserInfo(item);
        }

        static ADUserInfo GetADUserInfo(Principal principal)
        {
            return new ADUserInfo()
            {
                SchemaClass = (principal is UserPrincipal) ? @"User" : "Group",
                Name = principal.SamAccountName,
                DisplayName = principal.DisplayName,
                Description = principal.Description,
                Email = (principal is UserPrincipal) ? ((UserPrincipal)principal).EmailAddress : null
            };
        }

        /// <summary>
        /// Determines all the groups that the user is a member of including child groups (recursive)
        /// </summary>
        /// <param name="userDistinguishedName">The distinguished name of the user to search for</param>
        /// <param name="recursive"></param>
        /// <returns>The list of groups that this user is a (possibly recursive) member of</returns>
        public static IEnumerable<string> GetGroupsForUser(string userDistinguishedName, bool recursive)
        {
            // This list collects the results and also records which groups have been visited, so
            // recursion stops at a group already seen.
            List<object> groups = new List<object>();

            // Only strings are ever added, so the cast cannot fail.
            var userPath = userDistinguishedName.StartsWith(@"LDAP://", StringComparison.OrdinalIgnoreCase) ? userDistinguishedName : @"LDAP://" + userDistinguishedName;
            return AttributeValuesMultiString("memberOf", userPath, groups, recursive).Cast<string>();
        }

        /// <summary>
        /// Gets a list of groups and optionally all the parent groups that object is a member of
        /// </summary>
        /// <param name="objectDistinguishedName"></param>
        /// <param name="recursive"></param>
        /// <returns></returns>
        private static IEnumerable<object> AttributeValuesMultiString(string attributeName, string objectDistinguishedName, IList<object> valuesCollection, bool recursive)
        {
            using (DirectoryEntry ent = new DirectoryEntry(objectDistinguishedName))
            {
                PropertyValueCollection ValueCollection = ent.Properties[attributeName];
                var _enum = ValueCollection.GetEnumerator();
                while (_enum.MoveNext())
                {
                    // A value is added before recursing into it, so cyclic group nesting ends
                    // instead of looping.
                    if (_enum.Current != null && !valuesCollection.Contains(_enum.Current.ToString()))
                    {
                        valuesCollection.Add(_enum.Current.ToString());
                        if (recursive)
                        {
                            AttributeValuesMultiString(attributeName, @"LDAP://" + _enum.Current.ToString(), valuesCollection, recursive);
                        }
                    }
                }
                ent.Close();
            }
            // Values appear in depth-first discovery order.
            return valuesCollection;
        }

    }
}
