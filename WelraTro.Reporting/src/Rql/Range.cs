/*
 * Turns a set of selected list items into compact range text, and parses such text back into
 * ranges and single values. RangeBuilder keeps values keyed by list position. Its instance
 * ToString overloads and ToRange read the positions in ascending order through SortedKeyView and
 * merge runs of consecutive positions into "first:last" pairs. The static ToRange parses text such
 * as "a:b,c" into a RangeList. The static ToString writes a RangeList back as text, and
 * ToSQLString and ToExpression turn range text into BETWEEN, >=/<= and IN conditions on a column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace WelraTro.Reporting.Rql
{
    /// <summary>
    /// Holds the result of parsing text or of collapsing a selection. Each range keeps the first
    /// and last value of a run, and singles keep values that stand alone. Within each list, entries
    /// follow input order.
    /// </summary>
    public class RangeList
    {
        public List<RangeTuple> Ranges { get; } = new List<RangeTuple>();

        public List<string> Singles { get; } = new List<string>();

        /// <summary>
        /// A single value is not multiple; any range or two singles is.
        /// </summary>
        public bool IsMultiple => Ranges.Count > 0 || Singles.Count > 1;

        /// <summary>
        /// A mutable struct with public fields, so reading an entry from Ranges gives a copy, and
        /// changing that copy's From or To does not change the stored entry.
        /// </summary>
        public struct RangeTuple
        {
            public string From;
            public string To;

            /// <summary>
            /// Only code in this assembly can build a tuple with values; elsewhere only
            /// default(RangeTuple), with null From and To, is available.
            /// </summary>
            internal RangeTuple(string from, string to)
            {
                From = from;
                To = to;
            }
        }
    }
    /// <summary>
    /// Instance members work on the selected items, while the static members work on range text and
    /// RangeList values and share no state with any instance.
    /// </summary>
    public class RangeBuilder
    {
        /// <summary>
        /// The instance ToString overloads write this text around each value; the empty default
        /// leaves values bare.
        /// </summary>
        public string QuoteChar { get; set; } = string.Empty;

        /// <summary>
        /// Keys are list positions; adjacent positions, not adjacent values, form a range.
        /// </summary>
        private readonly Dictionary<int, object> m_selectedItems = new Dictionary<int, object>();

        public RangeBuilder()
        {
        }

        /// <summary>
        /// Copies the given pairs, so later changes to the caller's dictionary do not reach this
        /// builder; a null argument throws ArgumentNullException.
        /// </summary>
        public RangeBuilder(IDictionary<int, object> selectedItems)
		{
			m_selectedItems = new Dictionary<int, object>(selectedItems);
		}

        /// <summary>
        /// Dictionary.Add throws on a duplicate index, so each list position can be selected only
        /// once.
        /// </summary>
        public void Add(int selectedIndex, object selectedValue)
        {
            m_selectedItems.Add(selectedIndex, selectedValue);
        }

        /// <summary>
        /// Uses range collapsing by default.
        /// </summary>
        public override string ToString()
        {
            return ToString(true);
        }

        /// <summary>
        /// Consecutive indices collapse to "first:last", e.g. indices 1,2,3,5 with values a,b,c,e
        /// give "a:c,e". Without ranges every value is listed.
        /// </summary>
        public string ToString(bool useRanges)
        {
            var sb = new StringBuilder();
            var sl = new SortedKeyView(m_selectedItems);
            int count = sl.Count;
            if (count == 0)
                return string.Empty;

            if (!useRanges)
            {
                for (int i = 0; i < count; i++)
                {
                    sb.Append(QuoteChar).Append(sl.Value(i)).Append(QuoteChar);
                    sb.Append(',');
                }
            }
            else
            {
                // The inner loop leaves i on the last key of a run, and the outer i++ then moves
                // past it. For keys 1,2,3,5 the first pass ends on key 3 and the second pass
                // starts on key 5.
                for (int i = 0; i < count; i++)
                {
                    int first = i;
                    sb.Append(QuoteChar).Append(sl.Value(i)).Append(QuoteChar);
                    // Advances i to the last index of the current run of consecutive keys.
                    for (; i < count - 1 && sl.Index(i + 1) - sl.Index(i) == 1; i++) ;
                    // A run of one key writes only its value, with no colon.
                    if (i > first)
                    {
                        sb.Append(':');
                        sb.Append(QuoteChar).Append(sl.Value(i)).Append(QuoteChar);
                    }
                    sb.Append(',');
                }
            }
            // Drops the trailing comma; count is at least one here.
            return sb.Remove(sb.Length - 1, 1).ToString();
        }
        /// <summary>
        /// Collapses runs in the same way as ToString(bool), but each value goes through
        /// AppendValue, so values of string columns are wrapped only when EncloseString finds it
        /// needed.
        /// </summary>
        public string ToString(bool useRanges, bool isStringColumn)
        {
            var sb = new StringBuilder();
            var sl = new SortedKeyView(m_selectedItems);
            int count = sl.Count;
            if (count == 0)
                return string.Empty;

            if (!useRanges)
            {
                for (int i = 0; i < count; i++)
                {
                    AppendValue(sb, sl.Value(i), isStringColumn);
                    sb.Append(',');
                }
            }
            else
            {
                for (int i = 0; i < count; i++)
                {
                    int first = i;
                    AppendValue(sb, sl.Value(i), isStringColumn);
                    for (; i < count - 1 && sl.Index(i + 1) - sl.Index(i) == 1; i++) ;
                    if (i > first)
                    {
                        sb.Append(':');
                        AppendValue(sb, sl.Value(i), isStringColumn);
                    }
                    sb.Append(',');
                }
            }
            return sb.Remove(sb.Length - 1, 1).ToString();
        }
        /// <summary>
        /// For a non-string column, QuoteChar is written around the value without any check, as in
        /// ToString(bool).
        /// </summary>
        private void AppendValue(StringBuilder builder, object value, bool isStringColumn)
        {
            if (isStringColumn)
            {
                builder.Append(EncloseString(value as string));
            }
            else
            {
                builder.Append(QuoteChar).Append(value).Append(QuoteChar);
            }
        }
        /// <summary>
        /// Left as-is when already wrapped in the quote char or when it holds no quote, ':' or ',';
        /// otherwise wrapped. A null value throws here.
        /// </summary>
        private string EncloseString(string s)
        {
            int len = s.Length;
            if (QuoteChar.Length == 1)
            {
                var q = QuoteChar[0];
                // A single-char quote compares chars; the else branch handles a multi-char
                // QuoteChar by comparing strings.
                if ((len > 1 && s[0] == q && s[len - 1] == q) ||
                    (s.IndexOf(q) < 0 && s.IndexOf(':') < 0 && s.IndexOf(',') < 0))
                {
                    return s;
                }
            }
            else
            {
                if ((len > 1 && s[0] + string.Empty == QuoteChar && s[len - 1] + string.Empty == QuoteChar) ||
                    (s.IndexOf(QuoteChar, StringComparison.Ordinal) < 0 && s.IndexOf(':') < 0 && s.IndexOf(',') < 0))
                {
                    return s;
                }
            }
            // With QuoteChar ', "a:b" holds a colon and becomes 'a:b'. "'a:b'" is already wrapped
            // and "ab" has no special character, so both of these are returned unchanged.
            return QuoteChar + s + QuoteChar;
        }

        /// <summary>
        /// Detects runs as ToString does but keeps the values apart. Keys 1,2,3,5 with values
        /// a,b,c,e give the range (a,c) and the single e. Values come from ValueString, so
        /// QuoteChar is not applied. An empty builder gives an empty RangeList.
        /// </summary>
        public RangeList ToRange()
        {
            var list = new RangeList();
            var sl = new SortedKeyView(m_selectedItems);
            int count = sl.Count;
            for (int first, i = 0; i < count; i++)
            {
                first = i;
                for (; i < count - 1 && sl.Index(i + 1) - sl.Index(i) == 1; i++) ;
                if (i > first)
                {
                    list.Ranges.Add(new RangeList.RangeTuple(sl.ValueString(first), sl.ValueString(i)));
                }
                else
                {
                    list.Singles.Add(sl.ValueString(first));
                }
            }
            return list;
        }
        /// <summary>
        /// Ranges are written before singles, so the original order is not kept.
        /// </summary>
        public static string ToString(RangeList range, bool quoteSpecial = false)
        {
            var sb = new StringBuilder();
            foreach (var item in range.Ranges)
            {
                sb.Append(Quote(item.From, quoteSpecial)).Append(':').Append(Quote(item.To, quoteSpecial)).Append(',');
            }
            foreach (var item in range.Singles)
            {
                sb.Append(Quote(item, quoteSpecial)).Append(',');
            }
            return sb.Length <= 0 ? string.Empty : sb.Remove(sb.Length - 1, 1).ToString();
        }

        private static readonly string AlphanumericCharacters = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
        /// <summary>
        /// An empty value has no characters to test, so it is never quoted here.
        /// </summary>
        private static string Quote(string s, bool quoteSpecial)
        {
            // Any non-ASCII-alphanumeric character, including a space, triggers quoting.
            if (quoteSpecial && s.Any(c => !AlphanumericCharacters.Contains(c)))
                return RqlHelper.Quote(s);
            else
                return s;
        }

        /// <summary>
        /// Values are inserted verbatim; a range "1:3,5" on column C gives "((C BETWEEN 1 AND 3) OR
        /// C IN (5))". Empty input gives "()".
        /// </summary>
        public static string ToSQLString(string range, string columnName)
        {
            var sb = new StringBuilder();
            // Parsing uses the default single-quote char and strips the surrounding quotes, so a
            // value written as 'x' in the range text appears here as x.
            var rl = ToRange(range);
            foreach (var item in rl.Ranges)
            {
                // All conditions are joined by OR, so a row matches if its value falls in any
                // range or equals any single.
                if (sb.Length > 0)
                    sb.Append(" OR ");
                sb.Append("(" + columnName + " BETWEEN " + item.From + " AND " + item.To + ")");
            }

            if (rl.Singles.Count > 0)
            {
                if (sb.Length>0)
                    sb.Append(" OR ");
                BuildInList(sb, columnName, rl.Singles);
            }
            return "(" + sb + ")";
        }

        /// <summary>
        /// Uses &gt;= and &lt;= instead of BETWEEN. "1:3,5" on column C gives "((C&gt;=1 AND
        /// C&lt;=3) OR C IN (5))", and empty input gives "()".
        /// </summary>
        public static string ToExpression(string range, string columnName)
        {
            return ToExpression(new StringBuilder(), range, columnName).ToString();
        }

        /// <summary>
        /// Appends to the caller's builder and returns it, so calls can be chained. b records
        /// whether a condition has already been written and a following one needs " OR ".
        /// </summary>
        public static StringBuilder ToExpression(StringBuilder builder, string range, string columnName)
        {
            var rl = ToRange(range);
            builder.Append("(");
            bool b = false;
            foreach (var item in rl.Ranges)
            {
                if (b)
                    builder.Append(" OR ");
                else
                    b = true;
                builder.Append($"({columnName}>={item.From} AND {columnName}<={item.To})");
            }
            if (rl.Singles.Count > 0)
            {
                if (b)
                    builder.Append(" OR ");
                BuildInList(builder, columnName, rl.Singles);
            }
            builder.Append(")");
            return builder;
        }

        /// <summary>
        /// Values are joined with commas and no quoting, so singles 5 and 7 on column C give "C IN
        /// (5,7)".
        /// </summary>
        private static void BuildInList(StringBuilder builder, string columnName, List<string> values)
        {
            builder.Append(columnName).Append(" IN (");
            builder.Append(string.Join(",", values.ToArray())).Append(")");
        }

        /// <summary>
        /// Parses "a:b,c" into one range and one single. Inside quotes a doubled quote is skipped,
        /// not unescaped, so it stays doubled in the value.
        /// </summary>
        public static RangeList ToRange(string s, char quoteChar = '\'')
        {
            var list = new RangeList();
            if (string.IsNullOrEmpty(s)) 
                return list;

            // While bQuote is true, commas and colons count as part of the value; only the quote
            // char is examined.
            bool bQuote = false;
            int first = 0;
            string value;
            string leftSideOfFilter = null;
            for (int i = 0; i < s.Length; i++)
            {
                var c = s[i];
                if (bQuote)
                {
                    if (c == quoteChar)
                    {
                        if (IsCharEqual(s, i + 1, quoteChar))
                        {
                            i++;
                            continue;
                        }
                        value = s.Substring(first, i - first);
                        bQuote = false;
                        // Skips the closing quote and the following separator; i is moved onto
                        // that separator so a ':' after a quoted value starts a range.
                        first = i + 2;
                        i++;
                        if (i < s.Length && s[i] == ':')
                        {
                            // For "'x':'y'", x is held here, and the closing quote of y then adds
                            // the range (x,y).
                            leftSideOfFilter = value;
                            continue;
                        }
                        AddRangeValue(leftSideOfFilter, list, value);
                        leftSideOfFilter = null;
                    }
                    continue;
                }
                if (c == quoteChar)
                {
                    // Outside quotes, a doubled quote char is also skipped as literal text and
                    // does not open a quoted section.
                    if (IsCharEqual(s, i + 1, quoteChar))
                    {
                        i++;
                        continue;
                    }
                    bQuote = true;
                    // first points past the opening quote, so the quote itself is not part of the
                    // value.
                    first = i + 1;
                    continue;
                }
                if (c == ',')
                {
                    // For "a:b,c", this comma takes "b" and completes the range (a,b) begun at the
                    // colon; "c" is picked up after the loop.
                    value = s.Substring(first, i - first);
                    first = i + 1;
                    AddRangeValue(leftSideOfFilter, list, value);
                    leftSideOfFilter = null;
                    continue;
                }
                if (c == ':')
                {
                    // The text before a colon waits in leftSideOfFilter until the next comma,
                    // closing quote or end of input supplies the upper bound.
                    leftSideOfFilter = s.Substring(first, i - first);
                    first = i + 1;
                }
            }
            // Picks up the trailing value; a trailing comma adds nothing.
            if (first < s.Length)
            {
                value = s.Substring(first);
                AddRangeValue(leftSideOfFilter, list, value);
            }
            return list;
        }

        private static void AddRangeValue(string leftSideOfFilter, RangeList list, string value)
        {
            // A pending left side turns the value into the upper bound of a range; otherwise the
            // value is added as a single.
            if (leftSideOfFilter != null)
                list.Ranges.Add(new RangeList.RangeTuple(leftSideOfFilter, value));
            else
                list.Singles.Add(value);
        }

        /// <summary>
        /// Guards the look-ahead when the quote char is the last character.
        /// </summary>
        private static bool IsCharEqual(string s, int index, char c)
        {
            return (index < s.Length && s[index] == c);
        }

        /// <summary>
        /// Gives access by position in ascending key order: Index(i) is the i-th smallest key and
        /// Value(i) is the value stored under it.
        /// </summary>
        private class SortedKeyView
        {
            private readonly int[] m_keys;
            private readonly IDictionary<int, object> m_dic;

            public SortedKeyView(IDictionary<int, object> dic)
            {
                m_dic = dic;
                // Keys are sorted once at construction, so the dictionary must not change while
                // this view is used.
                m_keys = dic.Keys.OrderBy(i => i).ToArray();
            }
            public int Count => m_dic.Count;

            public int Index(int index)
            {
                return m_keys[index];
            }
            public object Value(int index)
            {
                return m_dic[Index(index)];
            }
            public string ValueString(int index)
            {
                var obj = Value(index);
                // Null values become empty strings in ranges.
                if (obj == null)
                    return string.Empty;

                return obj.ToString();
            }
        }
    }
}
