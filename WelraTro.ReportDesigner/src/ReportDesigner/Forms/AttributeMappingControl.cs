/*
 * Edits one report attribute's mapping through a combo box holding three reusable entries
 * (constant, cell reference, factor reference), an extra null entry for optional attributes, and
 * whatever meta and parameter entries the owner supplies through Attributes. The user either picks
 * an entry or types text that is parsed when the combo loses focus. The side button either hands
 * the cell or factor entry to RangeSelector or opens a lookup dialog for the constant. Changes
 * reach the owner through MappingChanged, whose Deleted flag marks the delete button, and Mapping
 * reads or writes the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using WelraTro.Controls.General;
using WelraTro.Reporting;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Reporting.Report.Excel;
using WelraTro.Controls.Report;
using WelraTro.Reporting.Rql;

namespace WelraTro.ReportDesigner.Forms
{
    public partial class AttributeMappingControl : DraggableControl
    {
        /// <summary>
        /// One instance of each fixed entry lives as long as the control; typing, lookups and the
        /// Mapping setter overwrite its Value (and Bounds for cell and factor) in place instead of
        /// adding new items.
        /// </summary>
        private readonly ConstantAttributeMapping _constantEntry;
        private readonly CellAttributeMapping _cellEntry;
        private readonly FactorAttributeMapping _factorEntry;
        /// <summary>
        /// Created only for optional attributes and inserted at index 0; otherwise null, so the
        /// Mapping setter falls back to the constant entry.
        /// </summary>
        private readonly NullAttributeMapping _nullEntry;
        private readonly string _uniqueName;

        /// <summary>
        /// Drives the IsKey flag written onto entries read from Mapping: a non-optional attribute
        /// yields IsKey true.
        /// </summary>
        internal bool Optional;
        internal readonly bool IsKey;
        private readonly bool _isPeriod;
        /// <summary>
        /// Supplied by the owner and passed to LookupDataManager when the constant lookup dialog
        /// opens.
        /// </summary>
        internal GetLookup LookupInvoker { get; set; }
        /// <summary>
        /// Called with the selected cell or factor entry when the side button is clicked; when
        /// unset, that click does nothing.
        /// </summary>
        internal Action<ReferenceAttributeMapping> RangeSelector { get; set; }

        internal event EventHandler<MappingChangedEventArgs> MappingChanged;

        public AttributeMappingControl()
        {
            InitializeComponent();

            _constantEntry = new ConstantAttributeMapping();
            cmbMapping.Items.Add(_constantEntry);
            _cellEntry = new CellAttributeMapping();
            cmbMapping.Items.Add(_cellEntry);
            _factorEntry = new FactorAttributeMapping();
            cmbMapping.Items.Add(_factorEntry);

            // The combo shows each entry's DisplayText, and SelectedValue follows the entry's
            // Value.
            cmbMapping.DisplayMember = nameof(AttributeMapping.DisplayText);
            cmbMapping.ValueMember = nameof(AttributeMapping.Value);
            // Range icon for cell and factor, view icon for constant; the button is hidden for any
            // other entry.
            cmbMapping.SelectedIndexChanged += (s, e) =>
            {
                if ((cmbMapping.SelectedItem == _cellEntry) || (cmbMapping.SelectedItem == _factorEntry))
                {
                    LookupButton.Visible = true;
                    LookupButton.Appearance.Image = Framework.Resources.Img_set_range_16;
                }
                else if (cmbMapping.SelectedItem == _constantEntry)
                {
                    LookupButton.Visible = true;
                    LookupButton.Appearance.Image = Framework.Resources.Img_view_16;
                }
                else LookupButton.Visible = false;
            };
            // Set after the index handler so the view icon shows, and before the value handler so
            // the first selection raises no MappingChanged.
            cmbMapping.SelectedItem = _constantEntry;
            cmbMapping.SelectedValueChanged += (s, e) =>
            {
                OnMappingChanged();
            };
            // Typed text is only interpreted when focus leaves the combo.
            cmbMapping.LostFocus += UpdateSelection;
        }

        public AttributeMappingControl(ModuleInfo attr, bool isPeriod, bool optional, bool isKey)
            : this()
        {
            _isPeriod = isPeriod;
            _uniqueName = ((AttributeInfo)attr).UniqueName;
            Label = attr.DisplayName;
            // Key attributes cannot be deleted: the button is disabled and shows a lock instead of
            // a cross.
            DeleteButton.Enabled = !isKey;
            DeleteButton.Appearance.Image = isKey ? Framework.Resources.Img_lock_16 : Framework.Resources.Img_cross_16;
            if (optional)
            {
                Optional = true;
                _nullEntry = new NullAttributeMapping();
                cmbMapping.Items.Insert(0, _nullEntry);
                // doing this here prevents OnMappingChanged event from being raised and recorded in the undo history at load time
                cmbMapping.SelectedIndex = 0;
            }
            IsKey = isKey;
        }

        /// <summary>
        /// Removes only the text highlight; the selected entry stays.
        /// </summary>
        public void ClearSelection()
        {
            cmbMapping.SelectionStart = cmbMapping.SelectionLength = 0;
        }
        
        /// <summary>
        /// Builds single-cell bounds from the range's row and column, keeping its absolute-row and
        /// absolute-column flags.
        /// </summary>
        private ExcelItemBounds CreateCell(ExcelRange range)
        {
            return new ExcelItemBounds(DefinitionItemType.Cell, range.Row, range.Column, 0)
            {
                AbsColumn = range.AbsColumn,
                AbsRow = range.AbsRow
            };
        }
        /// <summary>
        /// A leading '=' makes a cell reference and '*' a factor reference, each only if the rest
        /// is a valid range, so '= $B$3' sets the cell entry to '$B$3'. Other text not starting
        /// with '{' or '@' becomes the constant with single quotes stripped, so 'abc' in quotes
        /// gives abc. An invalid range after '=' or '*', or text starting with '{' or '@', leaves
        /// the selection as it was.
        /// </summary>
        private void UpdateSelection(object sender, EventArgs e)
        {
            string value = cmbMapping.Text.Trim();
            if (value.StartsWith("="))
            {
                value = value.Substring(1).Trim();
                var exrange = new ExcelRange(value);
                if (exrange.IsValid)
                {
                    _cellEntry.Value = value;
                    _cellEntry.Bounds = CreateCell(exrange);
                    cmbMapping.SelectedItem = _cellEntry;
                    return;
                }
            }
            else if (value.StartsWith("*"))
            {
                value = value.Substring(1).Trim();
                var exrange = new ExcelRange(value);
                if (exrange.IsValid)
                {
                    _factorEntry.Value = value;
                    _factorEntry.Bounds = CreateCell(exrange);
                    cmbMapping.SelectedItem = _factorEntry;
                    return;
                }
            }
            else if ((!value.StartsWith("{") && !value.StartsWith("@")) || value.Equals("null", StringComparison.InvariantCultureIgnoreCase))
            {
                _constantEntry.Value = value.Trim('\'');
                cmbMapping.SelectedItem = _constantEntry;
                return;
            }
        }

        public string UniqueName => _uniqueName;
        
        public string Label
        {
            get { return lblAttribute.Text; }
            set { lblAttribute.Text = value ?? string.Empty; }
        }
        
        /// <summary>
        /// False both when nothing is selected and when the null entry is selected.
        /// </summary>
        public bool HasMapping
        {
            get
            {
                var value = Mapping;
                return value != null && !(value is NullAttributeMapping);
            }
        }

        public AttributeMapping Mapping
        {
            get
            {
                // Returns the combo's own entry, not a copy, after writing the unique name and
                // IsKey = !Optional onto it; the control's IsKey field is not read here.
                var value = cmbMapping.SelectedItem as AttributeMapping;
                if (value != null)
                {
                    value.Name = _uniqueName;
                    value.IsKey = !Optional;
                }
                return value;
            }
            set
            {
                // Null selects the null entry, or for a non-optional attribute the constant entry
                // with whatever value it last held.
                if (value == null)
                {
                    cmbMapping.SelectedItem = _nullEntry ?? (object)_constantEntry;
                }
                else if (value is ConstantAttributeMapping)
                {
                    _constantEntry.Value = value.Value;
                    cmbMapping.SelectedItem = _constantEntry;
                }
                else if (value is CellAttributeMapping)
                {
                    // A cell or factor mapping with a null or invalid address leaves the current
                    // selection unchanged.
                    if (value.Value != null)
                    {
                        var exrange = new ExcelRange(value.Value);
                        if (exrange.IsValid)
                        {
                            _cellEntry.Value = value.Value;
                            _cellEntry.Bounds = CreateCell(exrange);
                            cmbMapping.SelectedItem = _cellEntry;
                        }
                    }
                }
                else if (value is FactorAttributeMapping)
                {
                    if (value.Value != null)
                    {
                        var exrange = new ExcelRange(value.Value);
                        if (exrange.IsValid)
                        {
                            _factorEntry.Value = value.Value;
                            _factorEntry.Bounds = CreateCell(exrange);
                            cmbMapping.SelectedItem = _factorEntry;
                        }
                    }
                }
                else if (value is ParameterAttributeMapping)
                {
                    // Parameter and meta mappings are matched by Value among the supplied entries;
                    // with no match the selection becomes null.
                    cmbMapping.SelectedItem = cmbMapping.Items.OfType<ParameterAttributeMapping>()
                                                         .FirstOrDefault(attr => attr.Value == value.Value);
                }
                else
                {
                    cmbMapping.SelectedItem = cmbMapping.Items.OfType<MetaAttributeMapping>()
                                                         .FirstOrDefault(attr => attr.Value == value.Value);
                }
            }
        }

        /// <summary>
        /// Replaces all meta and parameter entries with the given ones while other entries stay;
        /// the ToArray copies allow removing items during the loop.
        /// </summary>
        public IEnumerable<AttributeMapping> Attributes
        {
            set
            {
                foreach (var attr in cmbMapping.Items.OfType<MetaAttributeMapping>().ToArray())
                    cmbMapping.Items.Remove(attr);
                foreach (var attr in cmbMapping.Items.OfType<ParameterAttributeMapping>().ToArray())
                    cmbMapping.Items.Remove(attr);
                cmbMapping.Items.AddRange(value.ToArray());
            }
        }

        /// <summary>
        /// Cell and factor entries are edited by the owner through RangeSelector. Otherwise a
        /// single-choice constant lookup opens, seeded with the current constant and cached under
        /// the unique name; on OK the expression, stripped of single quotes, becomes the constant.
        /// </summary>
        private void LookupButton_Click(object sender, EventArgs e)
        {
            if ((cmbMapping.SelectedItem == _cellEntry) || (cmbMapping.SelectedItem == _factorEntry))
            {
                RangeSelector?.Invoke((ReferenceAttributeMapping)cmbMapping.SelectedItem);
                return;
            }
            var manager = new LookupDataManager(LookupInvoker);
            manager.CacheKey = UniqueName;
            var dlg = new LookupDialog(manager, _constantEntry.Value)
            {
                DialogStyle = LookupDialogStyles.Constant,
                LookupContext = UniqueName,
                MultiSelection = false,
                IsPeriod = _isPeriod
            };
            if (DialogResult.OK == dlg.ShowDialog(this))
            {
                _constantEntry.Value = dlg.Expression.Trim('\'');
                cmbMapping.SelectedItem = _constantEntry;
                cmbMapping.Text = Mapping.DisplayText;
                // Raised directly so listeners learn of the new value even when the constant entry
                // was already selected.
                OnMappingChanged();
            }
        }

        /// <summary>
        /// Rewrites the combo text from the selected entry's DisplayText, for when an entry's value
        /// changed outside the combo.
        /// </summary>
        internal void RefreshDisplayText()
        {
            cmbMapping.Text = Mapping.DisplayText;
        }

        /// <summary>
        /// MappingChanged is raised only here; Deleted is true only when called from the delete
        /// button.
        /// </summary>
        private void OnMappingChanged(bool deleted = false)
        {
            MappingChanged?.Invoke(this, new MappingChangedEventArgs { Deleted = deleted });
        }

        /// <summary>
        /// The control does not remove itself; the owner decides what deletion means.
        /// </summary>
        private void DeleteButton_Click(object sender, EventArgs e)
        {
            OnMappingChanged(deleted: true);
        }
        #region Draggable items
        /// <summary>
        /// Label mouse events go to this control's own mouse handlers, so pressing on the label
        /// acts like pressing on the draggable control.
        /// </summary>
        private void lblAttribute_MouseDown(object sender, MouseEventArgs e)
        {
            OnMouseDown(e);
        }

        private void lblAttribute_MouseMove(object sender, MouseEventArgs e)
        {
            OnMouseMove(e);
        }

        private void lblAttribute_MouseUp(object sender, MouseEventArgs e)
        {
            OnMouseUp(e);
        }
        #endregion
        private void cmbMapping_KeyPress(object sender, KeyPressEventArgs e)
        {
            // need to specifically handle return key as default behaviour consumes it.
            if (e.KeyChar == 13) // Return Key
            {
                // Walks forward through the tab order from the combo until a control with TabStop
                // set takes focus, as Tab would.
                var ucontrol = (Control)sender;
                do
                {
                    ucontrol = GetNextControl(ucontrol, forward: true);

                    if (ucontrol != null && ucontrol.TabStop)
                        ucontrol.Focus();
                } while (!ucontrol.TabStop);
                e.Handled = true;
            }
        }
    }

    internal class MappingChangedEventArgs : EventArgs
    {
        internal bool Deleted { get; set; }
    }
}
