/*
 * Lists the user levels that count as the given level or higher.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace WelraTro.Customers
{
    public static class UserLevelExtensions
    {
        public static IEnumerable<UserLevel> GetInheritingUserLevels(this UserLevel userLevel)
        {
            // Keeps every defined UserLevel whose value is at least the given one, in the order
            // Enum.GetValues returns them.
            return Enum.GetValues(typeof(UserLevel)).Cast<UserLevel>().Where(i => i >= userLevel);
        }
    }
}
