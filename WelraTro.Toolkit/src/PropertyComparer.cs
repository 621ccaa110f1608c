using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WelraTro.Toolkit
{
    /// <summary>
    /// Allows comparison of two data based on some property
    /// </summary>
    /// <typeparam name="T">The type of data to compare</typeparam>
    public class PropertyComparer<T> : IComparer<T>, IComparer
    {
        /// <summary>
        /// Property list is read once per closed generic type and shared by every comparer of that
        /// type.
        /// </summary>
        static PropertyInfo[] m_fields = typeof(T).GetProperties();

        PropertyInfo m_property;
        bool m_ascending;

        /// <summary>
        /// Creates a PropertyComparer
        /// </summary>
        /// <param name="strMemberName">the name of the property for comparison</param>
        /// <param name="ascending">ascending or descending</param>
        public PropertyComparer(string strMemberName, bool ascending)
        {
            // An unknown name leaves m_property null, and Compare then returns 1 for every pair.
            m_property = m_fields.FirstOrDefault(fi => fi.Name == strMemberName);
            m_ascending = ascending;
        }

        /// <summary>
        /// Compares two data
        /// </summary>
        /// <param name="t1">first data</param>
        /// <param name="t2">second data</param>
        /// <returns>The comparison result. </returns>
        public int Compare(T t1, T t2)
        {
            if (m_property != null)
            {
                //invert the result if descending
                if (m_ascending)
                {
                    return InternalCompare(m_property.GetValue(t1, null), m_property.GetValue(t2, null));
                }
                // Descending order swaps the arguments instead of negating the result.
                return InternalCompare(m_property.GetValue(t2, null), m_property.GetValue(t1, null));
            }
            return 1;
        }

        /// <summary>
        /// Obtains the value of the propert associated with the comparison.
        /// </summary>
        /// <param name="t">an instance of T</param>
        /// <returns>the result</returns>
        public object GetValue(T t)
        {
            if (m_property != null)
            {
                return m_property.GetValue(t, null);
            }
            return null;
        }

        int InternalCompare(object t1, object t2)
        {
            // Null sorts first: two nulls compare as equal.
            if (t1 == null && t2 == null)
            {
                return 0;
            }
            if (t2 == null)
            {
                return 1;
            }
            if (t1 == null)
            {
                return -1;
            }

            if ((t1 is DateTime) && (t2 is DateTime))
            {
                return ((DateTime)t1).CompareTo(t2);
            }

            double value1, value2;
            // Strings are kept out of the numeric path so text like "10" and "9" sorts as text;
            // other values are compared as numbers when both print as invariant numbers, e.g. 9
            // before 10.
            if (!(t1 is string) && !(t2 is string) &&
                double.TryParse(Convert.ToString(t1, System.Globalization.CultureInfo.InvariantCulture), System.Globalization.NumberStyles.Any,
                System.Globalization.NumberFormatInfo.InvariantInfo, out value1) &&
                double.TryParse(Convert.ToString(t2, System.Globalization.CultureInfo.InvariantCulture), System.Globalization.NumberStyles.Any,
                System.Globalization.NumberFormatInfo.InvariantInfo, out value2))
            {
                return value1.CompareTo(value2);
            }

            // Fallback compares the ToString forms with the current culture rules.
            return t1.ToString().CompareTo(t2.ToString());
        }

        #region IComparer Members

        public int Compare(object x, object y)
        {
            return Compare((T)x, (T)y);
        }

        #endregion
    }
}
