/*
 * Static helpers for lists, arrays and two-dimensional tables: reordering, element-wise
 * comparison, searching, conversion, text dumps and two in-place sorts. The Compare overloads
 * report the first differing index, and IsEqual builds on them. Find and FindIndex share the
 * equality predicate made by CheckEqual. The sorts' Comparison overloads wrap the delegate in the
 * nested ComparisonComparer and pass it to the IComparer overload that does the work.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Text;

namespace WelraTro.Toolkit
{
    public static class ArrayUtils
    {
        public static void MoveDown<T>(IList<T> list, int index)
        {
            // Only indexes 0 to Count-2 move, since the last item has no slot below it; any other
            // index leaves the list untouched. Removing the item and reinserting it at index+1
            // swaps it with its lower neighbour.
            if (index > -1 && index < list.Count - 1)
            {
                T tmp = list[index];
                list.RemoveAt(index);
                list.Insert(index + 1, tmp);
            }
        }

        public static void MoveUp<T>(IList<T> list, int index)
        {
            // Only the lower bound is checked here: index 0 stays put, and an index at or past
            // Count is left to the list's indexer.
            if (index > 0)
            {
                T tmp = list[index];
                list.RemoveAt(index);
                list.Insert(index - 1, tmp);
            }
        }

        /// <summary>
        /// Returns the index of the first differing element, or -1 when every compared element
        /// matches. Values are compared with object.Equals, so boxed numbers compare by value.
        /// </summary>
        public static int Compare(Array arr1, Array arr2, bool ignoreLengths)
        {
            if (arr1 == null || arr2 == null)
            {
                throw new ArgumentNullException("arr1,arr2", "Arrays cannot be null.");
            }
            int len;
            // With lengths enforced, a length mismatch is reported as the shorter length, which is
            // the first index one array lacks: comparing three items with two returns 2 without
            // looking at the contents.
            if (!ignoreLengths)
            {
                //lens differ
                if (arr1.Length > arr2.Length) return arr2.Length;
                if (arr1.Length < arr2.Length) return arr1.Length;
                len = arr1.Length;
            }
            else
                len = Math.Min(arr1.Length, arr2.Length);

            for (int i = 0; i < len; i++)
            {
                var v1 = arr1.GetValue(i);
                var v2 = arr2.GetValue(i);
                if (!object.Equals(v1, v2)) return i;
            }
            return -1; //match
        }
        public static int Compare(Array arr1, Array arr2)
        {
            return Compare(arr1, arr2, false);
        }
        /// <summary>
        /// Same rules as the Array overload, but elements compare through CompareTo, so equality
        /// means CompareTo returns 0.
        /// </summary>
        public static int Compare<T>(T[] arr1, T[] arr2, bool ignoreLengths) where T : struct, IComparable<T>
        {
            int len;
            if (!ignoreLengths)
            {
                //lens differ
                if (arr1.Length > arr2.Length) return arr2.Length;
                if (arr1.Length < arr2.Length) return arr1.Length;
                len = arr1.Length;
            }
            else
                len = Math.Min(arr1.Length, arr2.Length);

            for (int i = 0; i < len; i++)
            {
                if (arr1[i].CompareTo(arr2[i]) != 0) return i;
            }
            return -1; //match
        }
        public static int Compare<T>(T[] arr1, T[] arr2) where T : struct, IComparable<T>
        {
            return Compare<T>(arr1, arr2, false);
        }
        public static bool IsEqual(Array arr1, Array arr2)
        {
            return Compare(arr1, arr2, false) == -1;
        }
        public static bool IsEqual<T>(T[] arr1, T[] arr2) where T : struct, IComparable<T>
        {
            return Compare<T>(arr1, arr2, false) == -1;
        }
        /// <summary>
        /// The result is a new array of the combined length holding arr1's items followed by
        /// arr2's; neither input changes.
        /// </summary>
        public static T[] Join<T>(T[] arr1, T[] arr2)
        {
            T[] newArr = new T[arr1.Length + arr2.Length];
            arr1.CopyTo(newArr, 0);
            arr2.CopyTo(newArr, arr1.Length);
            return newArr;
        }


        /// <summary>
        /// Returns the first item in enumeration order that matches, or default(T) when none does,
        /// so a stored default value and no match look the same.
        /// </summary>
        public static T Find<T>(ICollection<T> coll, Predicate<T> match)
        {
            if (coll == null)
                throw new ArgumentNullException("coll");

            if (match == null)
                throw new ArgumentNullException("match");

            foreach (var item in coll)
            {
                if (match(item))
                    return item;
            }

            return default(T);
        }
        public static T Find<T>(ICollection<T> coll, T value)
        {
            return Find(coll, CheckEqual(value));
        }
        /// <summary>
        /// Returns the position of the first item equal to value, or -1.
        /// </summary>
        public static int FindIndex<T>(List<T> coll, T value)
        {
            Predicate<T> match = CheckEqual(value);
            for (int i = 0; i < coll.Count; i++)
            {
                var item = coll[i];
                if (match(item))
                {
                    return i;
                }
            }
            return -1;
        }
        private static Predicate<T> CheckEqual<T>(T value)
        {
            // The searched value is the receiver of Equals, and each collection item is its
            // argument.
            return obj => value.Equals(obj);
        }

        public static T[] FindAll<T>(ICollection<T> coll, Predicate<T> match)
        {
            if (coll == null)
                throw new ArgumentNullException("coll");

            if (match == null)
                throw new ArgumentNullException("match");

            List<T> list = new List<T>();
            foreach (var item in coll)
            {
                if (match(item))
                {
                    list.Add(item);
                }
            }
            return list.ToArray();
        }
        /// <summary>
        /// The foreach casts each element to T, so an element of another type throws
        /// InvalidCastException.
        /// </summary>
        public static T[] ToArray<T>(IEnumerable list)
        {
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }

            var lst = new List<T>();
            foreach (T item in list)
            {
                lst.Add(item);
            }
            return lst.ToArray();
        }
        public static T[] ToArray<T>(IEnumerable<T> list)
        {
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }

            return new List<T>(list).ToArray();
        }
        /// <summary>
        /// Reads the public property named propertyName on type T from each element through
        /// reflection and casts its value to TOut; the property is looked up once, not once per
        /// item.
        /// </summary>
        public static TOut[] ToArray<T, TOut>(IEnumerable list, string propertyName)
        {
            var arr = new List<TOut>();
            PropertyInfo pi = typeof(T).GetProperty(propertyName);
            foreach (T item in list)
            {
                arr.Add((TOut)pi.GetValue(item, null));
            }
            return arr.ToArray();
        }
        /// <summary>
        /// Array.CopyTo fills a new TOutput array of the same length, so the source must be
        /// one-dimensional and its elements assignable to TOutput.
        /// </summary>
        public static TOutput[] Copy<TOutput>(Array array)
        {
            TOutput[] arr = new TOutput[array.Length];
            array.CopyTo(arr, 0);
            return arr;
        }
        public static TOutput[] ConvertAll<TInput, TOutput>(ICollection<TInput> coll, Converter<TInput, TOutput> converter)
        {
            if (coll == null)
                throw new ArgumentNullException("coll");

            if (converter == null)
                throw new ArgumentNullException("converter");

            // The output is sized from Count up front, and items are written in enumeration order.
            var output = new TOutput[coll.Count];

            int i = 0;
            foreach (var item in coll)
            {
                output[i++] = converter(item);
            }
            return output;
        }
        public static bool IsNullOrEmpty(IEnumerable list)
        {
            if (list == null) return true;
            // Only the first element is fetched: reaching one is enough to know the sequence is
            // not empty.
            foreach (var item in list)
            {
                return false;
            }
            return true;
        }
        public static bool IsNullOrEmpty(Array array)
        {
            return array == null || array.Length == 0;
        }
        public static string[] TrimWhitespace(this string[] array)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            // Trims every string in place and returns the same array instance, not a copy.
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = array[i].Trim();
            }
            return array;
        }
        /// <summary>
        /// Returns null instead of throwing for a null matrix or for a row or column outside the
        /// bounds. The bounds come from GetLowerBound and GetUpperBound, so arrays whose indexes do
        /// not start at 0 work too.
        /// </summary>
        public static object GetSafeValue(object[,] matrix, int row, int col)
        {
            if (matrix == null)
            {
                return null;
            }
            if (row < matrix.GetLowerBound(0) || row > matrix.GetUpperBound(0))
            {
                return null;
            }
            if (col < matrix.GetLowerBound(1) || col > matrix.GetUpperBound(1))
            {
                return null;
            }
            return matrix[row, col];
        }

        /// <summary>
        /// Each cell goes through FixedLength with maxItemLength and is followed by the separator,
        /// including the last cell of a row, and each row ends with a line break. A 2x2 table with
        /// separator ',' gives two lines, each ending in a comma.
        /// </summary>
        public static string ToString(object[,] matrix, char separator, int maxItemLength)
        {
            var sb = new StringBuilder();
            for (int row = matrix.GetLowerBound(0); row <= matrix.GetUpperBound(0); row++)
            {
                for (int col = matrix.GetLowerBound(1); col <= matrix.GetUpperBound(1); col++)
                {
                    sb.Append(matrix[row, col].FixedLength(maxItemLength));
                    sb.Append(separator.ToString());
                }
                sb.AppendLine();
            }
            return sb.ToString();
        }
        /// <summary>
        /// Same layout for a jagged array, where each row may have its own length.
        /// </summary>
        public static string ToString(object[][] matrix, char separator, int maxItemLength)
        {
            var sb = new StringBuilder();
            foreach (var row in matrix)
            {
                foreach (var col in row)
                {
                    sb.Append(col.FixedLength(maxItemLength));
                    sb.Append(separator.ToString());
                }
                sb.AppendLine();
            }
            return sb.ToString();
        }


        public static void InsertSort<T>(T[] array)
        {
            InsertSort<T>(array, Comparer<T>.Default);
        }
        public static void InsertSort<T>(T[] array, Comparison<T> comparison)
        {
            InsertSort<T>(array, new ComparisonComparer<T>(comparison));
        }
        public static void InsertSort<T>(T[] array, IComparer<T> comparer)
        {
            // Insertion sort: the items before i are already sorted, and each new value slides
            // left past every larger item. The strict > 0 test stops at equal items, so equal
            // elements keep their order. Example: [3,1,2] becomes [1,3,2] at i=1 and [1,2,3] at
            // i=2.
            for (int i = 1; i < array.Length; ++i)
            {
                var value = array[i];
                int j = i - 1;

                // it's just the right order: the element numbered i goes to the right of
                // the element's, contained in the range [0; i - 1]
                while ((j >= 0) && (comparer.Compare(array[j], value) > 0))
                {
                    array[j + 1] = array[j];
                    --j;
                }

                // now we should insert the element
                array[j + 1] = value;
            }
        }
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public static void MergeSort<T>(T[] array)
        {
            MergeSort<T>(array, Comparer<T>.Default);
        }
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public static void MergeSort<T>(T[] array, Comparison<T> comparison)
        {
            MergeSort<T>(array, new ComparisonComparer<T>(comparison));
        }
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public static void MergeSort<T>(T[] array, IComparer<T> comparer)
        {
            // Splits at Length/2, so for 5 items the first half gets indexes 0-1 and the second
            // gets 2-4; for 1 item the first half is empty. Both halves are copies, which lets
            // Merge overwrite array while it reads them.
            T[] arrayFirst = SubArray(array, 0, array.Length / 2 - 1);
            T[] arraySecond = SubArray(array, array.Length / 2, array.Length - 1);

            // Halves of zero or one item are already sorted and end the recursion.
            if (arrayFirst.Length > 1)
            {
                MergeSort(arrayFirst, comparer);
            }
            if (arraySecond.Length > 1)
            {
                MergeSort(arraySecond, comparer);
            }
            Merge(arrayFirst, arraySecond, array, comparer);
        }

        private static T[] SubArray<T>(T[] array, int start, int end)
        {
            // Copies indexes start through end inclusive; an end one below start yields an empty
            // array.
            T[] result = new T[end - start + 1];
            Array.Copy(array, start, result, 0, Math.Min(result.Length, array.Length));
            return result;
        }
        /// <summary>
        /// Merges the sorted a1 and a2 into a, which must hold exactly a1.Length + a2.Length items,
        /// since each step writes one or two slots.
        /// </summary>
        private static void Merge<T>(T[] a1, T[] a2, T[] a, IComparer<T> comparer)
        {
            int i1 = 0;
            int i2 = 0;
            int i = 0;

            // repeat the cycle until we get to the end of both hstacks
            while ((i1 < a1.Length) || (i2 < a2.Length))
            {
                if (i1 == a1.Length)   // the end of the first hstack
                    // we already get to the end of the first hstack, so we just attach the elements
                    // of the second hstack to our final array
                    a[i++] = a2[i2++]; //insert the rest of the 2nd array
                else if (i2 == a2.Length)   // the end of the second hstack
                    // we already get to the end of the second hstack, so we just attach the elements
                    // of the first hstack to our final array
                    a[i++] = a1[i1++]; //insert the rest of the 1st array
                else                   // not the end of hstacks
                {
                    // comparing the heads of hstacks
                    var r = comparer.Compare(a1[i1], a2[i2]);
                    if (r < 0)
                        //the head of the first hstack is smaller than the head of the second hstack,
                        // so we should attach it to our array
                        a[i++] = a1[i1++];
                    else if (r > 0)
                        //the head of the first hstack is bigger than the head of the second hstack,
                        // so we should attach it to our array
                        a[i++] = a2[i2++];
                    else
                    {
                        //they are equal, attach both
                        a[i++] = a1[i1++];
                        // On a tie the item from a1 is written first, so equal elements keep their
                        // original relative order.
                        a[i++] = a2[i2++];
                    }
                }
            }
        }

        #region Nested type: ComparisonComparer

        /// <summary>
        /// Adapts a Comparison delegate to IComparer so the Comparison overloads can reuse the
        /// IComparer sorts; Compare is implemented explicitly and only calls the delegate.
        /// </summary>
        private class ComparisonComparer<T> : IComparer<T>
        {
            private readonly Comparison<T> m_comparison;

            internal ComparisonComparer(Comparison<T> comparison)
            {
                m_comparison = comparison;
            }

            #region IComparer<T> Members

            int IComparer<T>.Compare(T x, T y)
            {
                return m_comparison(x, y);
            }

            #endregion
        }
        #endregion
    }
}
