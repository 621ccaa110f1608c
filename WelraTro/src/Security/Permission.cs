/*
 * Wraps a dotted permission key so that permissions compare, hash and convert to string by Key
 * alone.
 */
using System.Diagnostics;
using System.Linq;

namespace WelraTro.Security
{
    [DebuggerDisplay("{Key}")]
    public class Permission
    {
        public Permission()
        {
        }

        public Permission(string key)
        {
            Key = key;
        }

        public string Key { get; set; }

        /// <summary>
        /// GroupKey is the text before the first dot, so "Invoices.Edit" gives "Invoices". A key
        /// without a dot returns the whole key, and a null Key throws.
        /// </summary>
        public string GroupKey => Key.Split('.').FirstOrDefault();

        public override bool Equals(object obj)
        {
            var p2 = obj as Permission;
            if (p2 == null)
            {
                return false;
            }
            return p2.Key == Key;
        }

        public override int GetHashCode()
        {
            // This throws when Key is null, so a keyless Permission cannot go into a hash set or
            // be used as a dictionary key.
            return Key.GetHashCode();
        }

        public static implicit operator string(Permission p1)
        {
            // A null Permission converts to a null string instead of throwing.
            return p1?.Key;
        }

        public static bool operator ==(Permission p1, Permission p2)
        {
            // Two null references compare as equal, so "p == null" is true when p is null.
            if (ReferenceEquals(p1, null) && ReferenceEquals(p2, null))
            {
                return true;
            }

            // Once either side is non-null, only the keys are compared. A null Permission
            // therefore equals one whose Key is null.
            return p1?.Key == p2?.Key;
        }

        public static bool operator !=(Permission p1, Permission p2)
        {
            if (ReferenceEquals(p1, null) && ReferenceEquals(p2, null))
            {
                return false;
            }

            return p1?.Key != p2?.Key;
        }
    }
}
