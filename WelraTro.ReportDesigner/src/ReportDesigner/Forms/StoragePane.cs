/*
 * Edits the storage settings of the current definition item and writes each change straight back
 * into CurrentItem.Storage: the target dimension, its value attribute, key and optional attribute
 * mappings, and the store, filter, ignore-default and delete flags. Setup runs in order: Context
 * and CurrentItem are set, Init stores the cell-selection callback, Populate fills the dimension
 * list, and Attach loads candidate mappings and selects the stored dimension. That selection fires
 * cmbDimensions_SelectedIndexChanged, which rebuilds the mapping controls and then calls
 * UpdateStorage to rewrite Mappings from the controls. The _initializing flag keeps handlers from
 * writing back during that rebuild. Two navigation buttons switch between this storage group and
 * historyPane.
 */
using Infragistics.Win.Misc;
using WelraTro.Controls;
using WelraTro.Controls.Configuration;
using WelraTro.Controls.Report;
using WelraTro.Framework;
using WelraTro.Reporting;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Reporting.Report.Excel;
using WelraTro.Reporting.Rql;
using WelraTro.ReportDesigner.Shared.ViewModels.Windows;
using WelraTro.ReportPlayer;
using WelraTro.Toolkit.Collections.Generic;
using WelraTro.Toolkit.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace WelraTro.ReportDesigner.Forms
{
	public partial class StoragePane : UserControl
	{
		/// <summary>
		/// Set in Attach; its All list seeds the first-time key attributes in GetStorageInfo.
		/// </summary>
		private InheritedAttributes _inheritedAttributes;
		/// <summary>
		/// Candidate mappings from inherited attribute groups and parameters, rebuilt on each
		/// Attach and handed to every mapping control in CheckMapping.
		/// </summary>
		private readonly List<AttributeMapping> _attributeMapping = new List<AttributeMapping>();

		/// <summary>
		/// When false on first-time setup, GetStorageInfo applies the reference-data defaults.
		/// </summary>
		private bool _hasSelection;

		/// <summary>
		/// Called with a text and a predicate that receives a cell address string; mapping controls
		/// use it to pick a range.
		/// </summary>
		private Action<string, Func<string, bool>> _getCellSelection;

		/// <summary>
		/// Lazy cache for StorageDimensions; Clear resets it to null.
		/// </summary>
		private DimensionView[] _storageDimensions;

		private ConfigurationContext _context;
		private DefinitionItem _currentItem;
		/// <summary>
		/// Nodes of the selected dimension, made into an array on each dimension change;
		/// IsKeyAttribute and GetStorageInfo read it, so a dimension must be selected first.
		/// </summary>
		private IEnumerable<ModuleNode> _storageDimNodes;
		/// <summary>
		/// True while controls are rebuilt; handlers and UpdateStorage return early so code-driven
		/// control changes do not write into storage or rebuild Mappings from half-filled panels.
		/// </summary>
		private bool _initializing;

		public StoragePane()
		{
			InitializeComponent();

			ultraGroup.Dock = DockStyle.Fill;
			historyPane.Dock = DockStyle.Fill;
			lblCurrentPage.Text = Resources.DefineReferenceData;
			btnLeft.Appearance.Image = Resources.nav_left_blue;
			btnRight.Appearance.Image = Resources.nav_right_blue;

			cmbDimensions.DisplayMember = "DisplayName";
			cmbAttributes.DisplayMember = "DisplayName";

			// Design-time row styles are dropped so rows added later size to their controls; the
			// right padding reserves the width of a vertical scrollbar.
			panelContent.RowStyles.Clear();
			panelContent.Padding = new Padding(0, 0, SystemInformation.VerticalScrollBarWidth, 0);

			panelKeys.RowCount = 0;
			panelKeys.RowStyles.Clear();

			panelOptional.RowCount = 0;
			panelOptional.RowStyles.Clear();
		}

		public void SetWindowHandle(int hwnd)
		{
			historyPane.SetWindowHandle(hwnd);
		}

		/// <summary>
		/// Must run before Attach, which passes this callback on to historyPane.
		/// </summary>
		internal void Init(Action<string, Func<string, bool>> getCellSelection)
		{
			_getCellSelection = getCellSelection;
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public DefinitionItem CurrentItem
		{
			get { return _currentItem; }
			set { historyPane.CurrentItem = _currentItem = value; }
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ConfigurationContext Context
		{
			get { return _context; }
			set
			{
				_context = value;
				historyPane.Context = value;
			}
		}

		/// <summary>
		/// Looked up on every access from the context's data source, so Context must be set.
		/// </summary>
		private MetaInfo Meta { get { return _context.MetaInfoService.GetMetaInfo(_context.DataSource); } }

		/// <summary>
		/// Lets removal and lookup cover both the key and the optional panel.
		/// </summary>
		private IEnumerable<Panel> MappingPanels
		{
			get
			{
				yield return panelKeys;
				yield return panelOptional;
			}
		}

		/// <summary>
		/// True only after Populate found dimensions; Clear empties the list again.
		/// </summary>
		internal bool HasStorageDimensions { get { return cmbDimensions.Items.Count > 0; } }

		internal DimensionView[] StorageDimensions
		{
			get
			{
				if (_storageDimensions == null)
				{
					var dims = Meta.StorageDimensions.Select(node => new DimensionView(node));
					_storageDimensions = dims.ToArray();
				}

				return _storageDimensions;
			}
		}

		private StorageMapping CurrentStorage
		{
			get { return CurrentItem == null ? null : CurrentItem.Storage; }
		}

		internal FiltersPanel HistoryFilters { get { return historyPane.Filters; } }

		internal void Clear()
		{
			_storageDimensions = null;
			cmbDimensions.Items.Clear();
			// Acts as a click on btnLeft, which shows the storage group and hides historyPane.
			btnPageNavigation_Click(btnLeft, EventArgs.Empty);
		}

		internal void Populate()
		{
			Clear();
			var dims = StorageDimensions;
			// With no dimensions the list stays empty and historyPane is not populated.
			if (dims.Length == 0)
				return;

			// An entry built from a null node is added besides the real dimensions.
			cmbDimensions.Items.Add(new DimensionView(null));
			cmbDimensions.Items.AddRange(dims);
			historyPane.Populate();
		}

		internal void Attach(Func<InheritedAttributes> getAttributes, IEnumerable<Parameter> parameters, bool hasSelection)
		{
			_hasSelection = hasSelection;
			_attributeMapping.Clear();
			try
			{
				_inheritedAttributes = getAttributes();
				_attributeMapping.AddMapping(_inheritedAttributes.Groups);
				_attributeMapping.AddMapping(parameters);

				historyPane.Attach(_getCellSelection);

				// Setting SelectedItem raises SelectedIndexChanged, which rebuilds the controls;
				// the flags below are read from storage after that, so first-time defaults set
				// during the rebuild show up. No name match gives a null item, hence the fallback
				// to index 0.
				var dimName = CurrentStorage.Dimension;
				cmbDimensions.SelectedItem = cmbDimensions.Items.Cast<DimensionView>().FirstOrDefault(d => d.Name == dimName);

				if (cmbDimensions.SelectedIndex < 0 && cmbDimensions.Items.Count > 0)
					cmbDimensions.SelectedIndex = 0;

				chkForceStore.Checked = CurrentStorage.StoreAlways;
				// The enum value is used as the list index, so the four filter items must stay in
				// StorageFilter order.
				cmbFilterOptions.SelectedIndex = (int)CurrentStorage.Filter;
				chkIgnoreDefault.Checked = CurrentStorage.IgnoreDefault;
				chkDeleteOnEmptyCells.Checked = !CurrentStorage.SuppressDelete;
			}
			catch
			{
				// Any exception, such as a null CurrentStorage, is logged and swallowed, leaving
				// the controls as far as they got.
				Logger.ReportingApp.LogError("Can't initialize storage pane");
			}
		}

		/// <summary>
		/// Resolves a control's mapping: the stored mapping under its unique name first, then a
		/// meta mapping whose Value equals the name, then a parameter mapping with that Name. A key
		/// control is kept even without a value; an optional one needs a value.
		/// </summary>
		private bool CheckMapping(AttributeMappingControl mc)
		{
			mc.Attributes = _attributeMapping;

			mc.Mapping = CurrentStorage.Mappings.Contains(mc.UniqueName)
							 ? CurrentStorage.Mappings[mc.UniqueName]
							 : (AttributeMapping)_attributeMapping.OfType<MetaAttributeMapping>().FirstOrDefault(a => a.Value == mc.UniqueName) ??
							   _attributeMapping.OfType<ParameterAttributeMapping>().FirstOrDefault(a => a.Name == mc.UniqueName);

			return mc.Mapping != null && (mc.Mapping.Value != null || mc.IsKey);
		}

		/// <summary>
		/// True when a node of the selected dimension has this name and is stored as Key or
		/// KeyValue.
		/// </summary>
		private bool IsKeyAttribute(string uniqueName)
		{
			return _storageDimNodes.Any(n => n.UniqueName == uniqueName && (n.StorageType == ModuleStorageType.Key || n.StorageType == ModuleStorageType.KeyValue));
		}

		private IEnumerable<AttributeMapping> GetMappingEntries(Panel panel)
		{
			// Only controls with HasMapping contribute, in panel order.
			return panel.Controls.OfType<AttributeMappingControl>().Where(i => i.HasMapping).Select(i => i.Mapping);
		}

		private void cmbDimensions_SelectedIndexChanged(object sender, EventArgs e)
		{
			_initializing = true;

			panelKeys.Controls.Clear();
			panelOptional.Controls.Clear();
			cmbAttributes.Items.Clear();

			var dim = cmbDimensions.SelectedItem as DimensionView;
			if (dim != null)
			{
				_storageDimNodes = dim.GetStorageNodes().ToArray();

				var storageAttributes = _storageDimNodes.GetValueInfos().ToArray();

				cmbAttributes.Items.AddRange(storageAttributes);
				// Prefers the stored value attribute, else the first column of the current
				// selection; if GetDefault finds neither, the first attribute is used.
				cmbAttributes.SelectedItem = storageAttributes.GetDefault(CurrentStorage.ValueAttribute ?? GetCurrentCellAttribute()) ?? storageAttributes.FirstOrDefault();

				AddAttributeControls();
			}

			// All settings and navigation need at least one value attribute; force-store is also
			// unchecked when disabled.
			chkForceStore.Enabled = cmbFilterOptions.Enabled = chkIgnoreDefault.Enabled = chkDeleteOnEmptyCells.Enabled = panelNavigation.Enabled = cmbAttributes.Items.Count > 0;
			if (!chkForceStore.Enabled)
				chkForceStore.Checked = false;

			_initializing = false;

			// Runs after the flag is cleared so Mappings is rebuilt from the new controls.
			UpdateStorage();
		}

		private string GetCurrentCellAttribute()
		{
			// CurrentItem must be non-null; null results when there is no selection or it has no
			// columns.
			var selection = CurrentItem.SelectionElement;
			if (selection == null || selection.Columns.Count == 0)
				return null;

			return selection.Columns[0].Name;
		}

		private void AddAttributeControls()
		{
			// A control is optional when storage holds a non-key mapping of that name. Unresolved
			// controls are dropped; keys sort first because false orders before true, then by
			// label. Placement follows Optional, not IsKey.
			var controls = GetStorageInfo()
				.Select(info => new { info, optional = CurrentStorage.Mappings.Any(m => m.Name == info.UniqueName && !m.IsKey) })
				.Select(a => CreateMappingControl(a.optional, a.info))
				.Where(CheckMapping)
				.OrderBy(c => !c.IsKey)
				.ThenBy(c => c.Label)
				.ToArray();

			panelKeys.SuspendLayout();
			panelOptional.SuspendLayout();

			foreach (var control in controls)
			{
				if (control.Optional)
					panelOptional.Controls.Add(control);
				else
					panelKeys.Controls.Add(control);
			}

			// Group boxes take their new preferred sizes while both panels are suspended.
			ultraExpandableGroupKeys.Size = ultraExpandableGroupKeys.PreferredSize;
			ultraExpandableGroupOptional.Size = ultraExpandableGroupOptional.PreferredSize;
			ultraExpandableGroupSettings.Size = ultraExpandableGroupSettings.PreferredSize;

			panelKeys.ResumeLayout();
			panelOptional.ResumeLayout();

			foreach (var control in controls)
				control.ClearSelection();
		}

		private IEnumerable<ModuleInfo> GetStorageInfo()
		{
			// An empty Mappings list is treated as first-time setup.
			if (CurrentStorage.Mappings.Count == 0) // first time
			{
				if (!_hasSelection) // for reference data
				{
					// Storage fields are set directly, since checkbox handlers do not write back
					// while _initializing is true.
					CurrentStorage.StoreAlways = chkForceStore.Checked = true;
					CurrentStorage.Filter = StorageFilter.CellValue;
					chkDeleteOnEmptyCells.Checked = true;
					CurrentStorage.SuppressDelete = !chkDeleteOnEmptyCells.Checked;
					CurrentStorage.IgnoreDefault = chkIgnoreDefault.Checked = false;
					cmbFilterOptions.SelectedIndex = 0;
				}
				return _storageDimNodes.GetStorageKeyInfos(_inheritedAttributes.All.ToList());
			}

			// Stored mappings come first in stored order, dropping names with no node; Union by
			// name then appends the other keys. Stored [B] with keys [A, B] yields [B, A].
			var mappedInfos = CurrentStorage.Mappings.Select(m => _storageDimNodes.FirstOrDefault(n => n.UniqueName == m.Name)).Where(n => n != null).Select(n => (ModuleInfo)n.Value);

			var alphabeticalSorted = _storageDimNodes.GetStorageKeyInfos(null);

			return mappedInfos.Union(alphabeticalSorted, new PredicateEqualityComparer<ModuleInfo>((a, b) => a.UniqueName == b.UniqueName));
		}

		private AttributeMappingControl CreateMappingControl(bool optional, ModuleInfo attr)
		{
			var ctl = new AttributeMappingControl(attr, Meta.IsPeriodDimension(attr), optional, IsKeyAttribute(attr.UniqueName))
			{
				LookupInvoker = GetLookup,
				Dock = DockStyle.Fill
			};

			// The host's callback parses the picked address; a valid range becomes single-cell
			// bounds with its absolute flags, display text is refreshed either way, and true is
			// returned.
			ctl.RangeSelector = map => _getCellSelection(map.Value, s =>
			{
				var range = new ExcelRange(s);
				if (range.IsValid)
					map.Bounds = new ExcelItemBounds(DefinitionItemType.Cell, range.Row, range.Column, 0, range.AbsRow, range.AbsColumn);
				ctl.RefreshDisplayText();

				return true;
			});
			// A deleted control is removed from whichever panel holds it before storage is
			// rewritten.
			ctl.MappingChanged += (s, e) =>
			{
				if (e.Deleted)
				{
					// remove from controls in the list
					var c = (Control)s;
					foreach (var pnl in MappingPanels)
						if (pnl.Contains(c))
							pnl.Controls.Remove(c);
				}

				UpdateStorage();
			};
			ctl.StartDrag += (s, e) =>
			{
				// Only non-key controls start a drag, passing the control itself, which DragOver
				// and DragDrop find by its type.
				if (!((AttributeMappingControl)s).IsKey)
					DoDragDrop(s, DragDropEffects.Move);
			};

			return ctl;
		}

		/// <summary>
		/// Date-time attributes get the current time and measures get null; other and unknown names
		/// go to the lookup service.
		/// </summary>
		private object GetLookup(object name)
		{
			string key = name as string;
			var info = Meta.GetModuleInfo(key);
			if (info != null)
			{
				if (info.DataType == ModuleAttributeDataType.DateTime)
					return DateTime.Now; // return a date if dimension is datetime
				if (info.IsMeasure)
					return null; // Don't do anything for facts
			}

			return _context.MetaInfoService.GetLookup(key);
		}

		private void UpdateStorage()
		{
			// The status icon is cleared first so early returns leave no stale state.
			picStatus.Image = null;
			toolTip.SetToolTip(picStatus, null);

			if (CurrentStorage == null || _initializing)
				return;

			CurrentStorage.Mappings.Clear();

			var dim = cmbDimensions.SelectedItem as DimensionView;
			var valueAttribute = cmbAttributes.SelectedItem as ModuleInfo;

			if (dim == null || !dim.HasValue)
			{
				CurrentStorage.Dimension = null;
				return;
			}

			// Mappings are rebuilt key panel first, then optional.
			CurrentStorage.Mappings.AddRange(GetMappingEntries(panelKeys));
			CurrentStorage.Mappings.AddRange(GetMappingEntries(panelOptional));

			CurrentStorage.Dimension = dim.Name;
			CurrentStorage.ValueAttribute = valueAttribute == null ? null : valueAttribute.Name;

			// Each error reads "Label - error"; all errors go into the tooltip on separate lines.
			var errors = (from m in CurrentStorage.Mappings
						  let errorText = m.ErrorText
						  where !string.IsNullOrEmpty(errorText)
						  select FindControlByMapping(m).Label + " - " + errorText).ToArray();

			if (errors.Length == 0)
			{
				picStatus.Image = Resources.Img_check2_16;
				toolTip.SetToolTip(picStatus, Resources.ButtonOk);
			}
			else
			{
				picStatus.Image = Resources.Img_stop_16;
				toolTip.SetToolTip(picStatus, String.Join(Environment.NewLine, errors));
			}
		}

		private void cmbAttributes_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (CurrentStorage == null || _initializing)
				return;

			var valueAttribute = cmbAttributes.SelectedItem as ModuleInfo;
			// A cleared selection leaves the stored value attribute unchanged.
			if (valueAttribute != null)
				CurrentStorage.ValueAttribute = valueAttribute.Name;
		}

		private void mappingPanel_DragOver(object sender, DragEventArgs e)
		{
			e.Effect = DragDropEffects.None;

			// A new attribute is accepted as Copy only if the selected dimension has that node and
			// no mapping uses its name; a dragged control is accepted as Move only onto the panel
			// not already holding it.
			if (e.Data.GetDataPresent("ModuleInfo"))
			{
				var info = (ModuleInfo)e.Data.GetData("ModuleInfo");
				if (info != null &&
					(cmbDimensions.SelectedItem as DimensionView).HasStorageNode(info.UniqueName) &&
					!CurrentStorage.Mappings.Any(me => me.Name == info.UniqueName))
				{
					e.Effect = DragDropEffects.Copy;
				}
			}
			else
			{
				AttributeMappingControl control = (e.Data.GetData(typeof(AttributeMappingControl)) as AttributeMappingControl);
				if (control != null)
				{
					Panel p0 = ((Panel)sender);
					if (!p0.Contains(control))
						e.Effect = DragDropEffects.Move;
				}
			}
		}

		private AttributeMappingControl FindControlByMapping(AttributeMapping entry)
		{
			return MappingPanels
				.SelectMany(pnl => pnl.Controls.OfType<AttributeMappingControl>())
				.First(amc => amc.Mapping.Name == entry.Name);
		}

		private void mappingPanel_DragDrop(object sender, DragEventArgs e)
		{
			// A new attribute becomes a control, optional when dropped on panelOptional; a moved
			// control takes its key status from the target panel.
			UIHelper.FailSafeMethod(() =>
			{
				var panel = (Panel)sender;

				if (e.Data.GetDataPresent("ModuleInfo"))
				{
					var info = (ModuleInfo)e.Data.GetData("ModuleInfo");

					AttributeMappingControl control = CreateMappingControl(panel == panelOptional, info);
					panel.Controls.Add(control);
					// The result is ignored: this only fills Attributes and Mapping, so the
					// dropped control stays even when unresolved.
					CheckMapping(control);
				}
				else
				{
					AttributeMappingControl ctl = (e.Data.GetData(typeof(AttributeMappingControl)) as AttributeMappingControl);
					if (ctl != null)
					{
						if (panel == panelKeys)
						{
							panelOptional.Controls.Remove(ctl);
							ctl.Optional = false;
							ctl.Mapping.IsKey = true;
						}
						else
						{
							panelKeys.Controls.Remove(ctl);
							ctl.Optional = true;
							ctl.Mapping.IsKey = false;
						}

						panel.Controls.Add(ctl);
					}
				}

				UpdateStorage();

				// The row count changed, so group boxes are resized.
				ultraExpandableGroupKeys.Size = ultraExpandableGroupKeys.PreferredSize;
				ultraExpandableGroupOptional.Size = ultraExpandableGroupOptional.PreferredSize;
				ultraExpandableGroupSettings.Size = ultraExpandableGroupSettings.PreferredSize;
			});
		}

		private void chkForceStore_CheckedChanged(object sender, EventArgs e)
		{
			if (CurrentStorage == null || _initializing)
				return;

			CurrentStorage.StoreAlways = chkForceStore.Checked;
		}

		private void cmbFilterOptions_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (CurrentStorage == null || _initializing)
				return;

			CurrentStorage.Filter = (StorageFilter)cmbFilterOptions.SelectedIndex;
		}

		private void chkIgnoreDefault_CheckedChanged(object sender, EventArgs e)
		{
			if (CurrentStorage == null || _initializing)
				return;

			CurrentStorage.IgnoreDefault = chkIgnoreDefault.Checked;
		}

		private void chkSuppressDelete_CheckedChanged(object sender, EventArgs e)
		{
			if (CurrentStorage == null || _initializing)
				return;

			// The checkbox shows the inverse of SuppressDelete.
			CurrentStorage.SuppressDelete = !chkDeleteOnEmptyCells.Checked;
		}

		private void ultraExpandableGroup_ExpandedStateChanged(object sender, EventArgs e)
		{
			// Group boxes are resized; toggling AutoScroll around PerformLayout makes the panel
			// recompute its scrollbars, and ResumeLayout pairs with the SuspendLayout in the
			// changing handler.
			ultraExpandableGroupKeys.Size = ultraExpandableGroupKeys.PreferredSize;
			ultraExpandableGroupOptional.Size = ultraExpandableGroupOptional.PreferredSize;
			ultraExpandableGroupSettings.Size = ultraExpandableGroupSettings.PreferredSize;

			panelContent.AutoScroll = false;
			panelContent.PerformLayout();
			panelContent.AutoScroll = true;
			panelContent.ResumeLayout();
		}

		/// <summary>
		/// Wired to all three groups; paired with the ResumeLayout in
		/// ultraExpandableGroup_ExpandedStateChanged.
		/// </summary>
		private void ultraExpandableGroupKeys_ExpandedStateChanging(object sender, CancelEventArgs e)
		{
			panelContent.SuspendLayout();
		}

		private void btnPageNavigation_Click(object sender, EventArgs e)
		{
			// btnRight shows historyPane and disables itself; btnLeft shows the storage group,
			// status icon and force-store box.
			var left = sender == btnRight;
			panelNavigation.SuspendLayout();
			btnLeft.Enabled = left;
			btnRight.Enabled = !left;
			lblCurrentPage.Text = left ? Resources.DefineStorage : Resources.DefineReferenceData;
			chkForceStore.Visible = picStatus.Visible = ultraGroup.Visible = !left;
			historyPane.Visible = left;
			panelNavigation.ResumeLayout();
		}
	}
}
