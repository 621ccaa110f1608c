/*
 * Holds sorted hash codes of values for membership tests: the constructor hashes and sorts once,
 * and Contains binary-searches the hash of its argument, so two values with equal hashes count as
 * the same.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace WelraTro.Toolkit
{
    public class HashList
    {
        private const int EmptyNameValue = -34715;
        private readonly List<int> m_list = new List<int>();

        public HashList() { }
        public HashList(IEnumerable<object> values)
        {
            foreach (object val in values)
            {
                m_list.Add(GetHash(val));
            }
            m_list.Sort();
        }

        public bool Contains(object value)
        {
            return m_list.BinarySearch(GetHash(value)) >= 0;
        }
        public static int GetHash(object o)
        {
            if (o == null) return 0;
            // A NameValueItem is hashed by its Value, or by EmptyNameValue when that is null;
            // strings and non-enumerables use GetHashCode, and other sequences go to Hash.GetCode.
            if (o is NameValueItem nv) o = nv.Value ?? EmptyNameValue;
            var enumerable = o as IEnumerable;
            if (o is string || enumerable == null)
            {
                return o.GetHashCode();
            }
            return Hash.GetCode(enumerable, false);
        }
    }
}
