using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Principal;
using WelraTro.Toolkit.Security;
using System.ComponentModel;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;

namespace WelraTro.Toolkit
{
    /// <summary>
    /// Sorts by DisplayName. DisplayName falls back to Name, so an entry with neither set has a
    /// null sort key.
    /// </summary>
    [DebuggerDisplay("{Name,nq} {DisplayName}")]
    public class ADUserInfo : IComparable<ADUserInfo>
    {
        [Browsable(false)]
        public string SchemaClass { get; set; }

        [Browsable(false)]
        public string Name { get; set; }

        string m_displayName;

        [DisplayName("Name")]
        public string DisplayName
        {
            // Setting DisplayName to null brings back the fallback to Name rather than storing an
            // empty display name.
            get { return m_displayName ?? Name; }
            set { m_displayName = value; }
        }

        public string Description { get; set; }

        [Browsable(false)]
        public string Email { get; set; }

        public ADUserInfo()
        { }

        public ADUserInfo(string schemaclass, string name, string displayName, string description)
        {
            Name = name;
            Description = description;
            DisplayName = displayName;
            SchemaClass = schemaclass;
        }

        /// <summary>
        /// Only the "User" and "Group" schema classes fill the names. Entries of any other class
        /// keep Name and DisplayName null. verbose controls whether the optional properties are
        /// read at all.
        /// </summary>
        public ADUserInfo(DirectoryEntry entry, bool verbose)
        {
            Name = null;
            Description = null;
            SchemaClass = entry.SchemaClassName;

            if (IsADGroup(entry))
            {
                Name = DisplayName = entry.Name;
                if (verbose && entry.Properties.Contains("Description"))
                    Description = entry.Properties["Description"].Value.ToString();
            }
            else if (IsADUser(entry))
            {
                string strFullName = null;

                Name = entry.Name;
                if (verbose && entry.Properties.Contains("FullName"))
                    strFullName = entry.Properties["FullName"].Value.ToString();
                // A missing or empty FullName falls back to the account name, so DisplayName is
                // never empty for a user.
                DisplayName = (string.IsNullOrEmpty(strFullName)) ? entry.Name : strFullName;
                if (verbose && entry.Properties.Contains("Description"))
                    Description = entry.Properties["Description"].Value.ToString();
                if (verbose && entry.Properties.Contains("Mail"))
                    Email = entry.Properties["Mail"].Value.ToString();
            }
        }

        [Browsable(false)]
        public bool IsUser { get { return IsADUser(SchemaClass); } }

        [Browsable(false)]
        public bool IsGroup { get { return IsADGroup(SchemaClass); } }

        public int CompareTo(ADUserInfo other)
        {
            // Culture-sensitive comparison of display names. List.Sort in this file relies on it
            // to order each block alphabetically.
            return DisplayName.CompareTo(other.DisplayName);
        }

        public static bool IsADUser(DirectoryEntry entry)
        {
            return IsADUser(entry.SchemaClassName);
        }

        public static bool IsADUser(string schemaClass)
        {
            // Case-sensitive match on the capitalised class name. Find checks the lowercase LDAP
            // class names itself instead of calling this.
            return "User" == schemaClass;
        }

        public static bool IsADGroup(DirectoryEntry entry)
        {
            return IsADGroup(entry.SchemaClassName);
        }

        public static bool IsADGroup(string schemaClass)
        {
            return "Group" == schemaClass;
        }
    }

    /// <summary>
    /// Deprecated in favour of ADUtils
    /// </summary>
    [Obsolete("Use ADUtils instead")]
    public static class ADHelper
    {
        /// <summary>
        /// Get a list of the local and domain groups that the the credentials are member of
        /// </summary>
        /// <param name="credentials"></param>
        /// <returns></returns>
        public static List<string> GetUserGroups(UserCredentials credentials)
        {
            // A user domain that differs from the machine name means a domain logon, which is
            // resolved through LDAP. A local logon walks the machine's WinNT groups instead.
            if(!System.Environment.UserDomainName.ToLower().Equals(System.Environment.MachineName.ToLower()))
                return GetUserGroups(credentials.Domain, credentials.User);
            else
                return MemberOfGroups(credentials, true);
        }

        /// <summary>
        /// Get a list of the local and domain groups that the user name is a member of
        /// </summary>
        /// <param name="domainname"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public static List<string> GetUserGroups(string domainname, string username)
        {
            var groups = new List<string>();

            DirectoryEntry domain = null;
            DirectorySearcher searcher = null;
            try
            {
                domain = new DirectoryEntry("LDAP://" + domainname);
                searcher = new DirectorySearcher();
                // Only CN is loaded, and the same searcher is reused for the group lookups, so
                // every group result carries just that property.
                searcher.PropertiesToLoad.Add("CN");
                searcher.SearchRoot = domain;
                // The user name is escaped so that parentheses or backslashes in it cannot change
                // the structure of the filter.
                searcher.Filter = "(sAMAccountName=" + EscapeFilterValue(username) + ")";
                var result = searcher.FindOne();
                // An unknown account name yields an empty list, not an exception.
                if (result != null)
                {
                    using (var entry = result.GetDirectoryEntry())
                    {
                        // tokenGroups is a constructed attribute and is only readable after it has
                        // been requested explicitly. It holds the SIDs of every group the account
                        // belongs to, including nested ones.
                        entry.RefreshCache(new string[] { "tokenGroups" });
                        foreach (byte[] tokenBytes in entry.Properties["tokenGroups"])
                        {
                            // Each SID arrives as raw bytes. It is rendered as \XX escapes so it
                            // can be matched inside the objectsid filter.
                            string tokenString = BinaryString(tokenBytes);
                            // One search per SID. SIDs with no group object under this search root
                            // add nothing.
                            searcher.Filter = "(&(objectcategory=group)(objectsid=" + tokenString + "))";
                            using (var results = searcher.FindAll())
                            {
                                foreach (SearchResult item in results)
                                    groups.Add(item.Properties["CN"][0].ToString());
                            }
                        }
                    }
                }
                return groups;
            }
            finally
            {
                // Both objects are disposed even when a search throws.
                if (domain != null) domain.Dispose();
                if (searcher != null) searcher.Dispose();
            }
        }

        /// <summary>
        /// Find all the local and domain groups and users matching objectname (user or group name) and optionally include groups
        /// </summary>
        /// <param name="objectname"></param>
        /// <param name="domainname"></param>
        /// <param name="usersOnly">True for users only, False for users and groups</param>
        /// <returns></returns>
        public static List<ADUserInfo> Find(string objectname, string domainname, bool usersOnly)
        {
            var listGroups = new List<ADUserInfo>();
            var listUsers = new List<ADUserInfo>();

            // A machine name has no LDAP directory, so an empty list is returned without
            // searching.
            if (domainname.ToLower().Equals(System.Environment.MachineName.ToLower()))
                return listGroups;

            DirectoryEntry domain = null;
            DirectorySearcher searcher = null;
            try
            {
                domain = new DirectoryEntry("LDAP://" + domainname);
                searcher = new DirectorySearcher(domain);
                searcher.PropertiesToLoad.AddRange(new string[] { "CN", "sAMAccountName", "Description" });
                var filterName = EscapeFilterValue(objectname);
                searcher.Filter = "(&(|(objectClass=group)(objectClass=user))(|(cn=" + filterName + ")(sAMAccountName=" + filterName + ")))";
                var results = searcher.FindAll();
                if (results == null)
                    return listGroups;


                foreach (SearchResult result in results)
                {
                    using (var entry = result.GetDirectoryEntry())
                    {
                        // LDAP class names are lowercase and compared exactly. Objects of any
                        // other class fall through both branches below, for example computer
                        // accounts that also match objectClass=user.
                        var isGroup = entry.SchemaClassName.Equals("group");
                        if ((isGroup && usersOnly) == true)
                            continue;

                        // User's \ Groups full name
                        var _cn = result.Properties["CN"][0].ToString();

                        // Users name sam name (may not be the same as the CN value - mostly for MS users (CN will include the email address))
                        var _sAMAccountName = result.Properties["sAMAccountName"][0].ToString();

                        // User/Group login name
                        string name = _sAMAccountName;

                        // User/Group display name
                        string displayName = (string.IsNullOrEmpty(_cn) == false
                                               && _cn.Equals(_sAMAccountName) == false)
                                                    ? _cn + " (" + _sAMAccountName + ")"
                                                    : _cn;

                        // User/Group description
                        var description = (result.Properties["Description"].Count > 0) ? result.Properties["Description"][0].ToString() : "";

                        if (isGroup)
                            listGroups.Add(new ADUserInfo("Group", name, displayName, description));
                        else if (entry.SchemaClassName.Equals("user"))
                            listUsers.Add(new ADUserInfo("User", name, displayName, description));
                    }
                }
                // Groups come first, then users, each block sorted by display name.
                // MembersInDomain and MembersInGroup return the same layout.
                listGroups.Sort();
                listUsers.Sort();
                listGroups.AddRange(listUsers);

                return listGroups;
            }
            finally
            {
                if (domain != null) domain.Dispose();
                if (searcher != null) searcher.Dispose();
            }
        }
        /// <summary>
        /// Finds the members of 'Domain Name' and optionally include groups and users
        /// </summary>
        /// <returns></returns>
        public static List<ADUserInfo> MembersInDomain()
        {
            return MembersInDomain(System.Environment.UserDomainName, true, true);
        }

        /// <summary>
        /// Finds the members of 'Domain Name' and optionally include groups and users
        /// </summary>
        /// <param name="domainname"></param>
        /// <returns></returns>
        public static List<ADUserInfo> MembersInDomain(string domainname)
        {
            return MembersInDomain(domainname, true, true);
        }

        /// <summary>
        /// Finds the members of 'Domain Name' and optionally include groups and users
        /// </summary>
        /// <param name="domainname"></param>
        /// <param name="listGroups">True to add groups to the list</param>
        /// <param name="listUsers">True to add users to the list</param>
        /// <returns></returns>
        public static List<ADUserInfo> MembersInDomain(string domainname, bool listGroups, bool listUsers)
        {
            // The WinNT provider accepts either a machine name or a domain NetBIOS name here.
            using (var domain = new DirectoryEntry("WinNT://" + domainname))
            {
                return MembersInDomain(domain, listGroups, listUsers);
            }
        }

        // The domain to examine for groups & users
        static List<ADUserInfo> MembersInDomain(DirectoryEntry domain, bool listGroups, bool listUsers)
        {
            return MembersInDomain(domain, listGroups, listUsers, true);
        }

        // The domain to examine for groups & users
        static List<ADUserInfo> MembersInDomain(DirectoryEntry domain, bool listGroups, bool listUsers, bool verbose)
        {
            var groups = new List<ADUserInfo>();
            var users = new List<ADUserInfo>();
            // If neither kind is requested, the children are not enumerated at all.
            if (listGroups == false && listUsers == false)
                return groups;

            // Get domain and machine users and groups
            foreach (DirectoryEntry entry in domain.Children)
            {
                // List members
                if (listUsers && ADUserInfo.IsADUser(entry))
                    users.Add(new ADUserInfo(entry, verbose));

                // List groups
                if (listGroups && ADUserInfo.IsADGroup(entry))
                    groups.Add(new ADUserInfo(entry, verbose));

                // Everything kept has already been copied into ADUserInfo, so each child entry can
                // be released immediately.
                entry.Dispose();
            }
            groups.Sort();
            users.Sort();
            groups.AddRange(users);

            return groups;
        }

        /// <summary>
        /// Finds the members of groupname in domainname
        /// </summary>
        /// <param name="domainname"></param>
        /// <param name="groupname"></param>
        /// <returns></returns>
        public static List<ADUserInfo> MembersInGroup(string domainname, string groupname)
        {
            using (var domain = new DirectoryEntry("WinNT://" + domainname))
            {
                return MembersInGroup(domain, groupname, true);
            }
        }

        /// <summary>
        /// Finds the members of groupname
        /// </summary>
        /// <param name="groupname"></param>
        /// <param name="domain"></param>
        /// <param name="verbose"></param>
        /// <returns></returns>
        static List<ADUserInfo> MembersInGroup(DirectoryEntry domain, string groupname, bool verbose)
        {
            var groups = new List<ADUserInfo>();
            var users = new List<ADUserInfo>();
            DirectoryEntry admGroup = null;
            try
            {
                try
                {
                    // Find the group
                    admGroup = domain.Children.Find(groupname, "group");
                }
                catch { }

                if (admGroup != null)
                {
                    // Get members of the group
                    object members = admGroup.Invoke("members", null);
                    foreach (object groupMember in (System.Collections.IEnumerable)members)
                    {
                        using (var member = new DirectoryEntry(groupMember))
                        {
                            ADUserInfo info = new ADUserInfo(member, verbose);

                            // Members that are neither users nor groups are dropped.
                            if (info.IsUser)
                                users.Add(info);
                            else if (info.IsGroup)
                                groups.Add(info);
                        }
                    }
                    groups.Sort();
                    users.Sort();
                    groups.AddRange(users);
                }
            }
            finally
            {
                if (admGroup != null)
                    admGroup.Dispose();
            }

            return groups;
        }

        /// <summary>
        /// Will determine if a domain\member exists
        /// </summary>
        /// <param name="domainname"></param>
        /// <param name="membername"></param>
        /// <returns></returns>
        public static bool MemberExists(string domainname, string membername)
        {
            bool found = false;
            if (!found)
            {
                // A name without a backslash is qualified with domainname. A name that already has
                // one keeps its own domain, and domainname is ignored.
                if (!membername.Contains("\\"))
                    membername = domainname + "\\" + membername.Trim();

                string strUserName = "WinNT://" + membername.Replace("\\", "/").Trim();
                try
                {
                    // Wierd but works - DO NOT USE DirectoryEntry.Name on Exist
                    found = DirectoryEntry.Exists(strUserName);
                }
                catch
                {
                }
            }
            // Any exception from the existence check leaves this false.
            return found;
        }

        /// <summary>
        /// Determines the names of the domains in the Active Directory forest the machine is connected to
        /// </summary>
        /// <returns></returns>
        public static List<string> DomainNames()
        {
            List<string> result = new List<string>();
            DomainCollection domains = null;

            // If the forest cannot be read, domains stays null and the list falls back to the
            // current user's domain name.
            try
            {
                using (Forest currentForest = Forest.GetCurrentForest())
                    domains = currentForest.Domains;
            }
            catch { }

            if (domains != null)
            {
                foreach (Domain localdomain in domains)
                {
                    result.Add(localdomain.Name);
                    // Each Domain is disposed once its name has been copied.
                    localdomain.Dispose();
                }
            }
            else
                result.Add(Environment.UserDomainName);

            return result;
        }

        /// <summary>
        /// Determines the fully qualified domain name and user name of the current user
        /// </summary>
        /// <returns>e.g. mydomain.com\administrator</returns>
        public static string QualifiedDomainUser()
        {
            return QualifiedDomainName(Environment.UserDomainName) + @"\" + Environment.UserName;
        }

        /// <summary>
        /// Determines the fully qualified name of the domain; a machine name is returned unchanged
        /// </summary>
        /// <returns>e.g. mydomain.com</returns>
        public static string QualifiedDomainName(string domainname)
        {
            var result = domainname;
            // A machine name (compared case-insensitively) has no domain to resolve and is
            // returned as given. A failed lookup is logged and also returns the input unchanged.
            if (domainname.ToUpper() != Environment.MachineName.ToUpper())
            {
                try
                {
                    var domainContext = new DirectoryContext(DirectoryContextType.Domain, domainname);
                    var domain = Domain.GetDomain(domainContext);
                    // Example: "MYDOMAIN" becomes "mydomain.com".
                    result = domain.Name;
                }
                catch (Exception ex)
                {
                    Logger.Global.LogWarning("Could not get Qualified Domain Name for domain '{0}'", ex, domainname);
                }
            }
            return result;
        }


        public static List<string> MemberOfGroups(UserCredentials credentials, bool recursive)
        {
            return MemberOfGroups(credentials.Domain, credentials.User, recursive);
        }

        /// <summary>
        /// Gets the groups the user is a member of, and optionally will recursive search all groups within groups
        /// </summary>
        /// <param name="recursive"></param>
        /// <returns></returns>
        public static List<string> MemberOfGroups(string domainname, string username, bool recursive)
        {
            var usergroups = new List<string>();
            using (var domain = new DirectoryEntry("WinNT://" + domainname))
            {
                // Every group in the container is listed without the optional properties, and each
                // one is then checked for the user.
                foreach (var item in MembersInDomain(domain, true, false, false))
                {
                    // IsMemberOf may already have added this group and any nested groups, so the
                    // check keeps the list free of duplicates.
                    if (IsMemberOf(domain, item.Name, username, usergroups, recursive) && !usergroups.Contains(item.Name))
                        usergroups.Add(item.Name);
                }
                usergroups.Sort();
            }
            return usergroups;
        }

        /// <summary>
        /// Checks if the users is a member of the group
        /// </summary>
        /// <param name="domain"></param>
        /// <param name="groupname"></param>
        /// <param name="username"></param>
        /// <param name="groupnames"></param>
        /// <param name="recursive"></param>
        /// <returns></returns>
        static bool IsMemberOf(DirectoryEntry domain, string groupname, string username, List<string> groupnames, bool recursive)
        {
            bool memberOf = false;
            // The non-verbose listing reads only names and classes, which is all the membership
            // test needs.
            var members = MembersInGroup(domain, groupname, false);
            foreach (var item in members)
            {
                if (item.IsUser == true)
                {
                    // Account names are compared ordinally, ignoring case, as Windows account
                    // names are case-insensitive.
                    if (item.Name.Equals(username, StringComparison.OrdinalIgnoreCase))
                    {
                        if (!groupnames.Contains(groupname))
                            groupnames.Add(groupname);
                        memberOf = true;
                    }
                }
                else if (item.IsGroup == true && recursive == true)
                {
                    // When the user is found inside a nested group, that nested group is recorded
                    // too. The result therefore includes every intermediate group on the path.
                    if (IsMemberOf(domain, item.Name, username, groupnames, recursive))
                    {
                        if (!groupnames.Contains(item.Name))
                            groupnames.Add(item.Name);
                        memberOf = true;
                    }
                }
            }
            return memberOf;
        }

        /// <summary>
        /// Return a binary byte array as a hex value string. Format: \XX\XX\XX\XX
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        static string BinaryString(byte[] bytes)
        {
            var builder = new System.Text.StringBuilder();
            // Example: bytes 0x01, 0xA5 give "\01\A5".
            for (int i = 0; i < bytes.Length; i++)
                builder.AppendFormat("\\{0}", bytes[i].ToString("X2"));

            return (builder.ToString());
        }

        /// <summary>
        /// Escapes the characters that would change the structure of an LDAP search filter
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        static string EscapeFilterValue(string value)
        {
            // null and empty are returned as they are.
            if (string.IsNullOrEmpty(value))
                return value;

            // Backslashes must be replaced first. Otherwise the backslashes added by the later
            // replacements would be escaped again: "a(b" would become "a\5c28b" instead of
            // "a\28b".
            return value.Replace("\\", "\\5c").Replace("(", "\\28").Replace(")", "\\29").Replace("\0", "\\00");
        }
    }
}
