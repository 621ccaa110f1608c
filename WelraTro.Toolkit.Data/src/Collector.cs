/*
 * Aggregates the values of one DataTable column into a single result: a count, sum, average,
 * minimum, maximum, first, last, single, constant or joined sequence. Collector.Create picks a
 * concrete subclass from a CollectorType. Callers feed values through Add, AddRange or
 * CollectorList.AddValues, read Value, and call Clear to return a collector to its starting state.
 * CollectorBase subclasses keep their running result in one object field, while sum, average and
 * count keep numeric counters. CollectorList groups the collectors for one output row and derives
 * the result columns and values from them in list order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace WelraTro.Toolkit.Data
{
    #region Collector V2

    public abstract class Collector
    {
        /// <summary>
        /// Optional alias; when it is null or empty, the Alias property falls back to the column
        /// name.
        /// </summary>
        private string m_alias;
        private readonly DataColumn m_col;
        public abstract void Add(object value);
        public abstract object Value { get; }
        public abstract void Clear();

        /// <summary>
        /// Clear runs here, before a derived constructor body, so CollectorConst can set its value
        /// after Clear has nulled it.
        /// </summary>
        protected Collector(DataColumn col, string alias)
        {
            m_col = col;
            m_alias = alias;
            Clear();
        }

        /// <summary>
        /// Returns null for a CollectorType not listed below. The separator argument becomes the
        /// stored value for Const and the joiner for Sequence; the other kinds ignore it.
        /// </summary>
        public static Collector Create(CollectorType cType, DataColumn col, string alias, string separator)
        {
            Collector c = null;
            switch (cType)
            {
                case CollectorType.Count:
                    c = new CollectorCount(col, alias);
                    break;
                case CollectorType.Const:
                    c = new CollectorConst(col, alias, separator);
                    break;
                case CollectorType.Sum:
                    c = new CollectorSum(col, alias);
                    break;
                case CollectorType.Min:
                    c = new CollectorMin(col, alias);
                    break;
                case CollectorType.Max:
                    c = new CollectorMax(col, alias);
                    break;
                case CollectorType.Single:
                    c = new CollectorSingle(col, alias);
                    break;
                case CollectorType.First:
                    c = new CollectorFirst(col, alias);
                    break;
                case CollectorType.Last:
                    c = new CollectorLast(col, alias);
                    break;
                case CollectorType.Sequence:
                    c = new CollectorSequence(col, alias, separator);
                    break;
                case CollectorType.Average:
                    c = new CollectorAverage(col, alias);
                    break;
            }
            return c;
        }

        /// <summary>
        /// Passes each row's value at the column's ordinal to Add and returns Value, or null when
        /// the sequence held no rows. It does not call Clear first, so results build on whatever
        /// was collected before. Each element is cast to DataRowView, so any other element type
        /// throws InvalidCastException.
        /// </summary>
        public object AddRange(IEnumerable rows)
        {
            var empty = true;
            foreach (DataRowView r in rows)
            {
                Add(r[m_col.Ordinal]);
                empty = false;
            }
            if (empty)
                return null;
            return this.Value;
        }

        /// <summary>
        /// Array form of the same loop; an empty array returns null before any Add runs.
        /// </summary>
        public object AddRange(DataRowView[] rows)
        {
            if (rows.Length == 0)
                return null;
            foreach (var r in rows)
            {
                Add(r[m_col.Ordinal]);
            }
            return Value;
        }

        public string ColumnName
        {
            get { return m_col.ColumnName; }
        }

        public string Alias
        {
            get { return !String.IsNullOrEmpty(m_alias) ? m_alias : m_col.ColumnName; }
            set { m_alias = value; }
        }

        public virtual Type DataType
        {
            get { return m_col.DataType; }
        }
        
        protected bool IsNull(object value)
        {
            return value == null || value == System.DBNull.Value;
        }
        
        /// <summary>
        /// Orders two values for Min and Max. Reference equality gives 0, and strings compare
        /// ignoring case. DateTime gives -1 when the first is earlier and 1 otherwise. Anything
        /// else is converted to double, and a conversion that throws gives 0. Example: boxed ints 2
        /// and 10 become 2.0 and 10.0, giving -1.
        /// </summary>
        protected int Compare(object value1, object value2)
        {
            if(value1 == value2) return 0;
            if(value1 is string)
            {
                return string.Compare((string) value1, (string) value2, true);
            }
            else if(value1 is DateTime)
            {
                if ((DateTime) value1 < (DateTime) value2)
                    return -1;
                else
                    return 1;
            }
            else
            {
                try
                {
                    return Convert.ToDouble(value1) < Convert.ToDouble(value2) ? -1 : 1;
                }
                catch
                {
                    return 0;
                }
            }
        }
    }

    /// <summary>
    /// Adds every non-missing value as a double, so Value is always a double and is 0 when nothing
    /// was added.
    /// </summary>
    public class CollectorSum : Collector
    {
        protected double m_sum;

        public CollectorSum(DataColumn col)
            : base(col, null)
        { }

        public CollectorSum(DataColumn col, string alias)
            : base(col, alias)
        { }

        public override void Add(object value)
        {
            if (IsNull(value))
                return;
            m_sum += Convert.ToDouble(value);
        }

        public override object Value
        {
            get { return m_sum; }
        }

        public override void Clear()
        {
            m_sum = 0;
        }
    }

    /// <summary>
    /// Counts only non-missing values, so nulls are left out of the divisor. Example: 2, DBNull, 4
    /// gives a sum of 6 over a count of 2, so Value is 3.0. With no values, Value is the long 0
    /// rather than a double.
    /// </summary>
    public class CollectorAverage : CollectorSum
    {
        private int m_cnt;

        public CollectorAverage(DataColumn col)
            : base(col, null)
        { }

        public CollectorAverage(DataColumn col, string alias)
            : base(col, alias)
        { }

        public override void Add(object value)
        {
            if (IsNull(value))
                return;
            m_cnt++;
            base.Add(value);
        }

        public override object Value
        {
            get { return m_cnt > 0 ? m_sum / m_cnt : 0L; }
        }

        public override void Clear()
        {
            m_cnt = 0;
            base.Clear();
        }
    }

    /// <summary>
    /// Counts every Add call, including null and DBNull values, unlike the sum and the average.
    /// </summary>
    public class CollectorCount : Collector
    {
        private int m_count;

        public CollectorCount(DataColumn col)
            : base(col, null)
        { }

        public CollectorCount(DataColumn col, string alias)
            : base(col, alias)
        { }

        public override void Add(object value)
        {
            m_count++;
        }

        public override object Value
        {
            get { return m_count; }
        }

        public override void Clear()
        {
            m_count = 0;
        }

        public override Type DataType
        {
            get { return typeof(int); }
        }
    }

    /// <summary>
    /// Keeps the running result in m_obj. Add does nothing here, so a subclass that does not
    /// override it, such as CollectorConst, never changes with input.
    /// </summary>
    public abstract class CollectorBase : Collector
    {
        protected CollectorBase(DataColumn col, string alias)
            : base(col, alias)
        { }

        protected object m_obj;

        public override void Add(object value)
        {
        }

        public override object Value
        {
            get { return m_obj; }
        }

        public override void Clear()
        {
            m_obj = null;
        }

        /// <summary>
        /// Derived from the current result, so it is object until a non-missing value is stored;
        /// CollectorList.Columns reports real types only after values have been added.
        /// </summary>
        public override Type DataType
        {
            get { return IsNull(m_obj) ? typeof(object) : m_obj.GetType(); }
        }
    }

    /// <summary>
    /// Holds a fixed value given at construction. Clear, including through
    /// CollectorList.ClearValues, sets it to null like any CollectorBase.
    /// </summary>
    public class CollectorConst : CollectorBase
    {
        public CollectorConst(DataColumn col)
            : base(col, null)
        { }

        public CollectorConst(DataColumn col, string alias, object value)
            : base(col, alias)
        {
            m_obj = value;
        }
    }

    /// <summary>
    /// Keeps the smallest value according to Compare; while the result is missing, the incoming
    /// value is stored as is. Example: 5, 3, 8 leaves 3.
    /// </summary>
    public class CollectorMin : CollectorBase
    {
        public CollectorMin(DataColumn col)
            : base(col, null)
        { }

        public CollectorMin(DataColumn col, string alias)
            : base(col, alias)
        { }

        public override void Add(object value)
        {
            if (this.IsNull(m_obj) || this.Compare(value, m_obj) < 0)
                m_obj = value;
        }
    }

    public class CollectorMax : CollectorBase
    {
        public CollectorMax(DataColumn col)
            : base(col, null)
        { }

        public CollectorMax(DataColumn col, string alias)
            : base(col, alias)
        { }

        public override void Add(object value)
        {
            if(this.IsNull(m_obj) || this.Compare(value, m_obj) > 0)
                m_obj = value;
        }
    }

    /// <summary>
    /// Stores the first value. Any later value that does not Equals it turns the result into the
    /// marker string "***", which then stays. Example: 4, 4 gives 4, and 4, 5 gives "***"; a later
    /// null also counts as different.
    /// </summary>
    public class CollectorSingle : CollectorBase
    {
        public CollectorSingle(DataColumn col)
            : base(col, null)
        { }

        public CollectorSingle(DataColumn col, string alias)
            : base(col, alias)
        { }

        public override void Add(object value)
        {
            if (IsNull(m_obj))
            {
                m_obj = value;
                return;
            }
            if (!m_obj.Equals(value))
                m_obj = "***";
        }
    }

    /// <summary>
    /// Keeps the first non-missing value; missing values that arrive before it are stored and then
    /// replaced.
    /// </summary>
    public class CollectorFirst : CollectorBase
    {
        public CollectorFirst(DataColumn col)
            : base(col, null)
        { }

        public CollectorFirst(DataColumn col, string alias)
            : base(col, alias)
        { }

        public override void Add(object value)
        {
            if(this.IsNull(m_obj))
                m_obj = value;
        }
    }
    /// <summary>
    /// Overwrites the result on every call, so it ends as the last value added, even if that value
    /// is null.
    /// </summary>
    public class CollectorLast : CollectorBase
    {
        public CollectorLast(DataColumn col)
            : base(col, null)
        { }

        public CollectorLast(DataColumn col, string alias)
            : base(col, alias)
        { }

        public override void Add(object value)
        {
            m_obj = value;
        }
    }
    /// <summary>
    /// Joins each value's text with the separator and writes missing values as empty strings, so
    /// positions are kept. Example with ",": "a", null, "b" gives "a,,b", and null followed by "b"
    /// gives ",b".
    /// </summary>
    public class CollectorSequence : CollectorBase
    {
        private readonly string m_separator = ",";

        public CollectorSequence(DataColumn col)
            : base(col, null)
        { }

        public CollectorSequence(DataColumn col, string alias, string separator)
            : base(col, alias)
        {
            if (!String.IsNullOrEmpty(separator))
                m_separator = separator;
        }

        public override void Add(object value)
        {
            var r = IsNull(value) ? "" : value.ToString();
            if (IsNull(m_obj))
            {
                m_obj = r;
                return;
            }
            m_obj = m_obj + m_separator + r;
        }
    }

    #endregion

    /// <summary>
    /// Collectors that together produce one output row; Columns and Values follow list order, so
    /// the n-th value belongs to the n-th column.
    /// </summary>
    [Serializable]
    public class CollectorList : List<Collector>
    {
        /// <summary>
        /// Builds new DataColumn objects on each read, named by Alias and typed by DataType.
        /// </summary>
        public DataColumn[] Columns
        {
            get
            {
                var l = new List<DataColumn>();
                foreach (Collector c in this)
                {
                    l.Add(new DataColumn(c.Alias, c.DataType));
                }
                return l.ToArray();
            }
        }

        public IEnumerable<object> Values
        {
            get
            {
                foreach (var c in this)
                {
                    yield return c.Value;
                }
            }
        }

        /// <summary>
        /// Looks up each collector's source value by column name, unlike AddRange, which uses the
        /// ordinal; the row must contain every collector's column.
        /// </summary>
        public void AddValues(DataRow row)
        {
            foreach (var c in this)
            {
                c.Add(row[c.ColumnName]);
            }
        }

        public void AddValues(DataRowView row)
        {
            foreach (var c in this)
            {
                c.Add(row[c.ColumnName]);
            }
        }

        public void ClearValues()
        {
            foreach (var c in this)
            {
                c.Clear();
            }
        }
    }
}
