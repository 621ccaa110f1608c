/*
 * An editable, collapsible group box that shows one editor row per filter in an
 * ExpressionInfoCollection and keeps that collection, the rows and the FiltersChanged event in
 * step. Populate rebuilds every row from Filters, while AddFilter, SetPeriodFunction and the
 * delete handler change the collection, raise FiltersChanged and then add or remove rows. A row is
 * either a period-function editor or a filter editor whose editor button opens a LookupDialog
 * backed by a LookupDataManager that calls GetLookup. Context must be set before any row is built,
 * because MetaInfo reads it on every access.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using WelraTro.Controls.Configuration;
using WelraTro.CALSARIX.MetaProcessing;
using WelraTro.Reporting;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Reporting.Rql;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Forms;
using U = WelraTro.Reporting.ExpressionInfoExtensions;

namespace WelraTro.Controls.Report
{
	public class FiltersGroup
		: UserControl
	{
		/// <summary>
		/// Wraps GetLookup, so lookups from the dialog try LookupInvoker first and then fall back
		/// to the metadata service.
		/// </summary>
		readonly LookupDataManager _dataManager;

		ExpressionInfoCollection _filters;
		/// <summary>
		/// Guards m_toolTip_Popup from running again while it is already resetting the group's
		/// tooltip text.
		/// </summary>
		bool _fInitializing;

		public event FiltersChangedEventHandler FiltersChanged;
		public event ParametersChangedEventHandler ParametersChanged;

		public FiltersGroup()
		{
			this.LookupStyle = LookupDialogStyles.List;
			this.DefaultStyle = LookupDialogStyles.List;

			this.InitializeComponent();

			_dataManager = new LookupDataManager(GetLookup);

			//Remove the rows added during design time--not required, but might be considered helpful.
			m_contentPanel.RowCount = default(int);
			m_contentPanel.RowStyles.Clear();

			// A ToolTip shows nothing for empty text, so a single space lets the popup open and
			// m_toolTip_Popup replace it with the current conditions.
			m_toolTip.SetToolTip(m_ultraGroup, " ");
		}

		[DefaultValue(LookupDialogStyles.List)]
		public LookupDialogStyles LookupStyle { get; set; }

		[DefaultValue(LookupDialogStyles.List)]
		public LookupDialogStyles DefaultStyle { get; set; }

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public GetLookup LookupInvoker { get; set; }

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ConfigurationContext Context { get; set; }

		/// <summary>
		/// The getter creates an empty collection on first use. The setter moves the Validated
		/// subscription so that only the current collection triggers UpdateUI. After a null is
		/// assigned, the next get creates a new collection.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ExpressionInfoCollection Filters
		{
			get
			{
				if (_filters == null)
				{
					_filters = new ExpressionInfoCollection();
					_filters.Validated += m_filters_Validated;
				}
				return _filters;
			}
			set
			{
				if (_filters != null)
				{
					_filters.Validated -= m_filters_Validated;
				}
				_filters = value;
				if (_filters != null)
				{
					_filters.Validated += m_filters_Validated;
				}
			}
		}

		public string Caption
		{
			get
			{
				return this.m_ultraGroup.Text;
			}
			set
			{
				this.m_ultraGroup.Text = value;
			}
		}

		public bool ReadOnly
		{
			get
			{
				return !this.m_contentPanel.Enabled;
			}
			set
			{
				this.m_contentPanel.Enabled = !value;
			}
		}

		public bool Collapsed
		{
			get
			{
				return !this.m_ultraGroup.Expanded;
			}
			set
			{
				this.m_ultraGroup.Expanded = !value;
			}
		}

		/// <summary>
		/// Clears all rows and adds one per filter in collection order with layout suspended, then
		/// fits the control to the group's preferred size.
		/// </summary>
		public void Populate()
		{
			this.m_contentPanel.SuspendLayout();
			this.RemoveAllControls();
			foreach (var info in this.Filters)
			{
				this.AddControl(info);
			}
			this.Size = this.m_ultraGroup.PreferredSize;
			this.m_contentPanel.ResumeLayout();
		}

		private void RemoveAllControls()
		{
			// Walks backwards because RemoveControl removes from this same Controls collection. A
			// forward index would skip rows. Every child is cast to ExpressionControl.
			for (int i = this.m_contentPanel.Controls.Count - 1; i >= 0; i--)
			{
				var ctl = (ExpressionControl)this.m_contentPanel.Controls[i];
				this.RemoveControl(ctl);
			}
		}

		public void UpdateUI()
		{
			// Passes true only to the row at index 0, so exactly one row is treated as the first.
			for (int i = 0; i < this.m_contentPanel.Controls.Count; i++)
			{
				ExpressionControl ctl = (ExpressionControl)this.m_contentPanel.Controls[i];
				ctl.UpdateUI(i == 0);
			}
		}

		/// <summary>
		/// Fetched from Context on each access, so a null Context throws a NullReferenceException
		/// here.
		/// </summary>
		WelraTro.ReportDesigner.Shared.ViewModels.Windows.MetaInfo MetaInfo => Context.MetaInfoService.GetMetaInfo(Context.DataSource);

		void OnFiltersChanged(ExpressionInfo info, ChangeType type)
		{
			this.FiltersChanged?.Invoke(this, new FiltersChangedEventArgs
			{
				ChangeType = type,
				Info = info
			});
		}

		internal void AddFilter(ExpressionInfo info)
		{
			// If the new filter is a period dimension and the first existing filter's condition
			// parses as a period function, every existing filter and row is dropped first. The new
			// filter then replaces them, and no Deleted events are raised for the dropped filters.
			if (MetaInfo.IsPeriodDimension(info) && this.Filters.Count > 0
				&& ExpressionTokens.GetPeriodFunction(this.Filters.First().Condition, out string period, out string function))
			{
				this.Filters.Clear();
				this.RemoveAllControls();
			}

			this.Filters.Add(info);
			this.OnFiltersChanged(info, ChangeType.Added);
			this.AddControl(info);
		}

		/// <summary>
		/// Replaces all filters with the single given one and rebuilds the rows. Only one Added
		/// event is raised.
		/// </summary>
		internal void SetPeriodFunction(ExpressionInfo info)
		{
			this.Filters.Clear();
			this.Filters.Add(info);
			this.OnFiltersChanged(info, ChangeType.Added);
			this.Populate();
		}

		void AddControl(ExpressionInfo info)
		{
			ExpressionControl ctl;

			var module = MetaInfo.GetModuleInfo(info.UniqueName);
			bool fPeriodCtl = false;
			// A period attribute whose condition parses as a period function gets a
			// PeriodFunctionExpressionControl. Any other filter gets a FilterExpressionControl
			// labelled with the module's display name, or with UniqueName when no module is found.
			if (MetaInfo.IsPeriodAttribute(info)
				&& ExpressionTokens.GetPeriodFunction(info.Condition, out string period, out string function))
			{
				fPeriodCtl = true;
			}
			if (fPeriodCtl)
			{
				// The ParameterWizardContext has to come from LookupInvoker, because the fallback
				// in GetLookup handles only string contexts.
				ParameterWizardContext pwContext = (ParameterWizardContext)GetLookup(new LookupParameterContext(info.UniqueName));
				ctl = new PeriodFunctionExpressionControl(info, MetaInfo.Functions, pwContext.Parameters.Select(p => p.Name).ToArray());
			}
			else
			{
				var ctlFilter = new FilterExpressionControl(info, module == null ? info.UniqueName : module.GetDisplayName());
				ctlFilter.Filter.EditorButtonClick += Filter_EditorButtonClick;
				this.m_toolTip.SetToolTip(ctlFilter.Filter, info.Condition);
				ctl = ctlFilter;
			}

			ctl.Dock = DockStyle.Fill;
			ctl.DeleteClicked += DeleteButton_Click;

			this.m_contentPanel.Controls.Add(ctl);
			// After the Add, Count - 1 is the new row's index, so this is true only when it is the
			// sole row.
			ctl.UpdateUI(this.m_contentPanel.Controls.Count - 1 == 0);
			// The lambda captures info, so Modified events report the filter this row was built
			// for.
			ctl.FilterChanged += (object sender, EventArgs e) => this.OnFiltersChanged(info, ChangeType.Modified);
			this.Size = this.m_ultraGroup.PreferredSize;
		}

		void RemoveFilter(ExpressionControl ctl)
		{
			// FiltersChanged is raised after the row is gone, with the ExpressionInfo read from
			// the removed control.
			this.Filters.Remove(ctl.ExpressionInfo);
			this.RemoveControl(ctl);
			OnFiltersChanged(ctl.ExpressionInfo, ChangeType.Deleted);
		}

		void RemoveControl(ExpressionControl ctl)
		{
			var ctlFilter = ctl as FilterExpressionControl;
			if (ctlFilter != null)
			{
				ctlFilter.Filter.EditorButtonClick -= Filter_EditorButtonClick;
			}

			this.m_contentPanel.Controls.Remove(ctl);
			// Re-marks whichever row is now at index 0 as first, in case the removed row held that
			// place.
			if (this.m_contentPanel.Controls.Count > 0)
			{
				ctl = (ExpressionControl)this.m_contentPanel.Controls[0];
				ctl.UpdateUI(true);
			}
			this.Size = this.m_ultraGroup.PreferredSize;
		}

		/// <summary>
		/// Order of resolution: LookupInvoker's result is used if it is not null. Otherwise a
		/// string context is treated as a unique name. No module gives a service lookup, a DateTime
		/// module gives DateTime.Now, a measure gives null, and any other module gives a service
		/// lookup. Non-string contexts that are not answered by the invoker give null.
		/// </summary>
		internal object GetLookup(object context)
		{
			object value = null;

			if (LookupInvoker != null)
			{
				value = LookupInvoker(context);
			}

			if (value == null)
			{
				string ctx = context as string;
				if (ctx != null)
				{
					var module = MetaInfo.GetModuleInfo(ctx);
					if (module == null)
					{
						return Context.MetaInfoService.GetLookup(ctx);
					}
					else if (module.DataType == ModuleAttributeDataType.DateTime)
					{
						return DateTime.Now;
					}
					else if (module.IsMeasure)
					{
						return null;
					}
					else
					{
						return Context.MetaInfoService.GetLookup(ctx);
					}
				}
			}
			return value;
		}

		void ShowLookup(FilterExpressionControl ctl)
		{
			// The dialog starts from the row's current text and is keyed to this filter's unique
			// name.
			var dlg = new LookupDialog(_dataManager, ctl.Filter.Text)
			{
				DialogStyle = this.LookupStyle,
				DefaultStyle = this.DefaultStyle,
				LookupContext = ctl.ExpressionInfo.UniqueName
			};
			// Attaches the delegate that is subscribed at this moment. Handlers added to
			// FiltersGroup later are not forwarded to this dialog.
			dlg.ParametersChanged += this.ParametersChanged;
			dlg.IsPeriod = MetaInfo.IsPeriodDimension(ctl.ExpressionInfo);
			this._dataManager.CacheKey = ctl.ExpressionInfo.UniqueName;
			// Only OK writes the expression back, refreshes the tooltip and raises Modified.
			if (DialogResult.OK == dlg.ShowDialog(this))
			{
				ctl.Filter.Text = dlg.Expression;
				this.m_toolTip.SetToolTip(ctl. Filter, dlg.Expression);
				this.OnFiltersChanged(ctl.ExpressionInfo, ChangeType.Modified);
			}
		}

		void m_filters_Validated(object sender, System.EventArgs e)
		{
			this.UpdateUI();
		}

		void Filter_EditorButtonClick(object sender, Infragistics.Win.UltraWinEditors.EditorButtonEventArgs e)
		{
			UIHelper.FailSafeMethod(delegate {
				// The sender is the editor inside the row, and its Parent is cast to the owning
				// FilterExpressionControl.
				FilterExpressionControl ctl = (FilterExpressionControl)((Control)sender).Parent;
				this.ShowLookup(ctl);
			});
		}

		void DeleteButton_Click(object sender, System.EventArgs e)
		{
			UIHelper.FailSafeMethod(delegate {
				// DeleteClicked is raised with the row control itself as the sender.
				var ctl = (ExpressionControl)((Control)sender);
				this.RemoveFilter(ctl);
			});
		}

		/// <summary>
		/// Rebuilds the group tooltip from the current filter conditions each time it pops up. If
		/// building it throws, the exception message is shown instead, and the guard is cleared in
		/// finally.
		/// </summary>
		void m_toolTip_Popup(object sender, PopupEventArgs e)
		{
			try
			{
				if (_fInitializing)
				{
					return;
				}
				_fInitializing = true;
				this.m_toolTip.SetToolTip(m_ultraGroup, this.Filters.GetConditions());
			}
			catch (Exception exception)
			{
				this.m_toolTip.SetToolTip(m_ultraGroup, exception.Message);
			}
			finally
			{
				_fInitializing = false;
			}
		}

		void m_ultraGroup_ExpandedStateChanged(object sender, System.EventArgs e)
		{
			// When expanded, the control grows to the group's preferred size. When collapsed, it
			// shrinks to the group's current size.
			this.Size =
				this.m_ultraGroup.Expanded ?
				this.m_ultraGroup.PreferredSize :
				this.m_ultraGroup.Size;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FiltersGroup));
			this.m_contentPanel = new WelraTro.Controls.TableLayoutPanelEx();
			this.m_ultraGroup = new Infragistics.Win.Misc.UltraExpandableGroupBox();
			this.m_toolTip = new System.Windows.Forms.ToolTip(this.components);
			Infragistics.Win.Misc.UltraExpandableGroupBoxPanel ultraExpandableGroupBoxPanel1 = new Infragistics.Win.Misc.UltraExpandableGroupBoxPanel();
			ultraExpandableGroupBoxPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_ultraGroup)).BeginInit();
			this.m_ultraGroup.SuspendLayout();
			this.SuspendLayout();
			// 
			// ultraExpandableGroupBoxPanel1
			// 
			ultraExpandableGroupBoxPanel1.Controls.Add(this.m_contentPanel);
			resources.ApplyResources(ultraExpandableGroupBoxPanel1, "ultraExpandableGroupBoxPanel1");
			ultraExpandableGroupBoxPanel1.Name = "ultraExpandableGroupBoxPanel1";
			// 
			// m_contentPanel
			// 
			resources.ApplyResources(this.m_contentPanel, "m_contentPanel");
			this.m_contentPanel.Name = "m_contentPanel";
			// 
			// m_ultraGroup
			// 
			this.m_ultraGroup.BorderStyle = Infragistics.Win.Misc.GroupBoxBorderStyle.RoundedSolidBorder;
			this.m_ultraGroup.Controls.Add(ultraExpandableGroupBoxPanel1);
			resources.ApplyResources(this.m_ultraGroup, "m_ultraGroup");
			this.m_ultraGroup.ExpandedSize = new System.Drawing.Size(261, 59);
			this.m_ultraGroup.HeaderClickAction = Infragistics.Win.Misc.GroupBoxHeaderClickAction.Toggle;
			this.m_ultraGroup.Name = "m_ultraGroup";
			this.m_ultraGroup.UseAppStyling = false;
			this.m_ultraGroup.ExpandedStateChanged += new System.EventHandler(this.m_ultraGroup_ExpandedStateChanged);
			// 
			// m_toolTip
			// 
			this.m_toolTip.AutoPopDelay = 10000;
			this.m_toolTip.InitialDelay = 500;
			this.m_toolTip.ReshowDelay = 100;
			this.m_toolTip.ShowAlways = true;
			this.m_toolTip.Popup += new System.Windows.Forms.PopupEventHandler(this.m_toolTip_Popup);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_ultraGroup);
			this.DoubleBuffered = true;
			this.Name = "FiltersGroup";
			ultraExpandableGroupBoxPanel1.ResumeLayout(false);
			ultraExpandableGroupBoxPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_ultraGroup)).EndInit();
			this.m_ultraGroup.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		System.ComponentModel.IContainer components;
		Infragistics.Win.Misc.UltraExpandableGroupBox m_ultraGroup;
		TableLayoutPanelEx m_contentPanel;
		System.Windows.Forms.ToolTip m_toolTip;
	}

	/// <summary>
	/// For Deleted, Info has already been removed from Filters by the time handlers run.
	/// </summary>
	public class FiltersChangedEventArgs : EventArgs
	{
		public ChangeType ChangeType { get; set; }

		public ExpressionInfo Info { get; set; }
	}
}
