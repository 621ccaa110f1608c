/*
 * Plain data shape that pairs a user's id and display name with an auditor flag.
 */
using System;

namespace WelraTro.Customers
{
    public class UserInfo
    {
        public Guid Id { get; set; }
        public string DisplayName { get; set; }
        public bool IsAuditor { get; set; }
    }
}
