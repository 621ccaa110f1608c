// The lookup dialog's list tab: shows the lookup rows of the context and builds the condition from the picked rows.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using WelraTro.Reporting;
using WelraTro.Reporting.Rql;

namespace WelraTro.Controls.Report
{
    /// <summary>
    /// Set DataManager, LookupContext and the mode flags, then call RefreshList. Set Expression to
    /// mark existing values; reading Expression turns the rows now picked back into a condition.
    /// </summary>
    public class LookupControl : UserControl
    {
        private readonly ListView m_list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false };
        /// <summary>
        /// Holds the last expression set from outside. The getter returns it unchanged when no row
        /// is picked, so an unmatched value survives a round trip.
        /// </summary>
        private string m_expression = string.Empty;
        /// <summary>
        /// Set by Cancel and checked before each row is added. RefreshList clears it at the start,
        /// so a cancel only affects a load already running.
        /// </summary>
        private bool m_cancelled;

        public LookupControl()
        {
            Controls.Add(m_list);
            // Double-click asks the host to accept the lookup; with no subscribers nothing
            // happens.
            m_list.DoubleClick += (s, e) => AcceptLookup?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler AcceptLookup;

        public ILookupDataManager DataManager { get; set; }

        public object LookupContext { get; set; }

        public string ValueColumn { get; set; }

        public bool MultiSelection { get; set; }

        public bool IsPeriod { get; set; }

        public bool UseRanges { get; set; }

        public int FirstDisplayedRowIndex
        {
            // Returns -1 when the list has no visible top item, for example when it is empty.
            get { return m_list.TopItem == null ? -1 : m_list.TopItem.Index; }
            // Indexes out of range are ignored rather than throwing.
            set { if (value >= 0 && value < m_list.Items.Count) m_list.EnsureVisible(value); }
        }

        public string Expression
        {
            get
            {
                // With checkboxes the checked rows count; otherwise the selection counts, which
                // MultiSelect = false limits to one row.
                var picked = (m_list.CheckBoxes ? m_list.CheckedItems.Cast<ListViewItem>() : m_list.SelectedItems.Cast<ListViewItem>()).ToList();
                if (picked.Count == 0)
                    return m_expression;
                // Becomes a range only for three or more rows without gaps. For indexes 4, 5, 6
                // the span 6 - 4 equals 3 - 1, giving the range from row 4's tag to row 6's. Two
                // rows always become a plain condition.
                if (UseRanges && picked.Count > 2 && picked.Last().Index - picked[0].Index == picked.Count - 1)
                    return RqlHelper.QuoteRange(picked[0].Tag + ":" + picked.Last().Tag);
                return RqlHelper.MakeCondition(picked.Select(i => i.Tag).ToArray());
            }
            set
            {
                // Null is stored as empty, and the rows are re-marked right away.
                m_expression = value ?? string.Empty;
                MarkValues();
            }
        }

        public void RefreshList(bool useCache)
        {
            m_cancelled = false;
            m_list.BeginUpdate();
            try
            {
                m_list.Items.Clear();
                m_list.Columns.Clear();
                // Checkboxes appear only for multi-selection lookups that are not periods.
                // MultiSelect is always off, so without checkboxes one row at a time can be
                // picked.
                m_list.CheckBoxes = MultiSelection && !IsPeriod;
                m_list.MultiSelect = false;
                // Without a DataManager the lookup is null, and the list ends up empty with no
                // columns.
                object lookup = DataManager == null ? null : DataManager.GetLookup(LookupContext, useCache);
                // Accepts a DataTable directly, or the table inside a ParameterValueLookup. Any
                // other result gives null here.
                var table = lookup as DataTable ?? (lookup as ParameterValueLookup)?.LookupTable;
                // A DateTime result becomes one row, formatted yyyy-MM-dd, with that same string
                // as its tag.
                if (lookup is DateTime)
                {
                    m_list.Columns.Add("Value", 200);
                    string day = ((DateTime)lookup).ToString("yyyy-MM-dd");
                    m_list.Items.Add(new ListViewItem(day) { Tag = day });
                }
                else if (table != null)
                {
                    // Uses ValueColumn's index, or 0 when ValueColumn is null or missing. IndexOf
                    // returns -1 for a missing name, and Max raises that to 0.
                    int valueIndex = Math.Max(0, ValueColumn == null ? 0 : table.Columns.IndexOf(ValueColumn));
                    foreach (DataColumn column in table.Columns)
                        m_list.Columns.Add(column.Caption, 150);
                    foreach (DataRow row in table.Rows)
                    {
                        if (m_cancelled)
                            break;
                        // Every cell is shown as text, while the tag keeps the raw value-column
                        // value that Expression and MarkValues use.
                        m_list.Items.Add(new ListViewItem(row.ItemArray.Select(Convert.ToString).ToArray()) { Tag = row[valueIndex] });
                    }
                }
                // Re-applies the current expression to the new rows so earlier picks stay marked
                // after a refresh.
                MarkValues();
            }
            finally
            {
                // EndUpdate runs even when the lookup throws, so the list does not stay frozen.
                m_list.EndUpdate();
            }
        }

        public void Cancel()
        {
            m_cancelled = true;
        }

        private void MarkValues()
        {
            // Splits the expression on commas and strips spaces and single quotes. For example,
            // "'A', 'B'" yields {A, B}, which is then compared with each row's tag as a string.
            var values = new HashSet<string>(m_expression.Split(',').Select(v => v.Trim().Trim('\'')));
            foreach (ListViewItem item in m_list.Items)
            {
                bool marked = values.Contains(Convert.ToString(item.Tag));
                if (m_list.CheckBoxes)
                    item.Checked = marked;
                else
                    item.Selected = marked;
            }
        }
    }
}
