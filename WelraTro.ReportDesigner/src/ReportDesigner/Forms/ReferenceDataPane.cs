/*
 * Lets the user choose, for the current definition item, between history reference data (a
 * measure, filter groups and period options) and a cell range. Populate loads the controls from
 * CurrentItem while blocking write-back. UpdateHistory writes measure changes back into the item's
 * history element. TogglePanes and the cell range event keep DataReference in step with the chosen
 * source. The Context setter hands one context to the filters and period options, and
 * UpdateHistory writes nothing until that context and CurrentItem are both set.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Infragistics.Win.Misc;
using System.Linq;
using WelraTro.Controls.Configuration;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Reporting.Rql;
using WelraTro.Reporting.Shared;
using WelraTro.ReportPlayer;

namespace WelraTro.ReportDesigner.Forms
{
    /// <summary>
    /// Edits where the reference data of the current definition item comes from: history (a
    /// measure, filters and period options) or a cell range.
    /// </summary>
    public class ReferenceDataPane : UserControl
    {
        #region Fields
        /// <summary>
        /// Set only through the Context setter; while it is null, UpdateHistory returns without
        /// writing.
        /// </summary>
        private ConfigurationContext _context;
        private bool _initializing;
        #endregion

        #region Public Methods

        public ReferenceDataPane()
        {
            InitializeComponent();

            // Measure changes are written back to the history element, unless Populate is loading
            // values.
            Measure.MeasureChanged += (s, e) => UpdateHistory();
        }

        /// <summary>
        /// Only the measure pane receives the window handle.
        /// </summary>
        public void SetWindowHandle(int hwnd)
        {
            Measure.SetWindowHandle(hwnd);
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Write-only, so the filters panel and period options always share the context this pane
        /// holds.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ConfigurationContext Context
        {
            set
            {
                _context = value;
                Filters.Context = value;
                Options.Context = value;
            }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DefinitionItem CurrentItem { get; set; }

        /// <summary>
        /// Creates the history element on first access, so History is never null while CurrentItem
        /// is set. Reading it for display can therefore add an empty element to the item.
        /// </summary>
        HistoryElement History { get { return CurrentItem.HistoryElement ?? (CurrentItem.HistoryElement = new HistoryElement()); } }

        /// <summary>
        /// Reads History, so CurrentItem must be set before this call, and an item without a
        /// history element gains an empty one here.
        /// </summary>
        internal void Attach(Action<string, Func<string,bool>> rangeSelector)
        {
            cellReferencePane.RangeSelector = rangeSelector;

            Options.Attach(History);
        }

        internal void Populate()
        {
            if (CurrentItem == null)
                return;

            // Blocks UpdateHistory while the controls are loaded from the item, so loading does
            // not write back into it.
            _initializing = true;

            // An empty data reference means history data is used; a non-empty one means a cell
            // range.
            var useHistoryData = string.IsNullOrEmpty(CurrentItem.DataReference);
            historicalReferenceData.Checked = useHistoryData;
            rangeReferenceData.Checked = !useHistoryData;

            TogglePanes();

            // Loaded even when history is selected; in that case TogglePanes has just set
            // DataReference to null, so the range shown is null.
            cellReferencePane.Bounds = CurrentItem.Bounds;
            cellReferencePane.Range = CurrentItem.DataReference;

            // Only the first history column is shown as the measure; with no columns, null is
            // passed to the measure list.
            var measureInfo = History.Columns.FirstOrDefault();
            Measure.RefreshList(measureInfo?.UniqueName);

            // The filter groups must be assigned before Populate so the panel builds from this
            // item's groups.
            Filters.FilterGroups = History.FilterGroups;
            Filters.Populate();

            Options.Attach(History);

            UpdateUI();

            _initializing = false;
        }

        private void UpdateHistory()
        {
            if (_context == null || CurrentItem == null || _initializing)
                return;

            // The selected measure replaces any earlier history columns and is always summed. If
            // no measure can be parsed, the item's whole history element is dropped.
            var measure = AttributeInfo.Parse(Measure.Measure, false);
            // Example: a measure that parses to dimension D and name N leaves exactly one column,
            // D.N with Sum, whatever columns were there before.
            if (measure != null)
            {
                History.FilterGroups = Filters.FilterGroups;
                History.Columns.Clear();
                History.Columns.Add(new ResultAttribute(measure.DimensionName, measure.Name, RqlAggregation.Sum));
                // Options are attached again after the columns are rebuilt.
                Options.Attach(History);
            }
            else
                CurrentItem.HistoryElement = null;

            // Runs in both branches, so clearing the measure also disables the period options and
            // filters.
            UpdateUI();
        }

        /// <summary>
        /// Period options and filters only make sense once a measure is chosen.
        /// </summary>
        private void UpdateUI()
        {
            var enabled = !string.IsNullOrEmpty(Measure.Measure);
            Options.Enabled = enabled;
            Filters.Enabled = enabled;
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Both radio buttons share this handler.
        /// </summary>
        private void historicalReferenceData_Click(object sender, EventArgs e)
        {
            TogglePanes();
        }

        private void TogglePanes()
        {
            // With range selected, DataReference is left unchanged here; only CellReferenceChanged
            // writes it.
            if (historicalReferenceData.Checked)
            {
                // Choosing history clears the range reference, so an empty DataReference keeps
                // meaning "history" the next time Populate runs.
                CurrentItem.DataReference = null;

                cellReferencePane.Visible = false;
                historicalPane.Visible = true;
            }
            else
            {
                cellReferencePane.Visible = true;
                historicalPane.Visible = false;
            }
        }

        private void cellReferencePane_CellReferenceChanged(object sender, CellReferenceChangedEventArgs e)
        {
            // Stored as given; an empty range makes the next Populate treat the item as using
            // history data.
            CurrentItem.DataReference = e.Range;
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The history radio button starts checked, both radio buttons use the same click handler,
        /// and the optional filters group starts collapsed.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReferenceDataPane));
            this.Filters = new WelraTro.Controls.Report.FiltersPanel();
            this.Measure = new WelraTro.ReportDesigner.Forms.MeasurePane();
            this.Options = new WelraTro.ReportDesigner.Forms.ReferencePeriodPane();
            this.historicalReferenceData = new System.Windows.Forms.RadioButton();
            this.rangeReferenceData = new System.Windows.Forms.RadioButton();
            this.historicalPane = new WelraTro.Controls.TableLayoutPanelEx();
            this.ultraExpandableGroupOptional = new Infragistics.Win.Misc.UltraExpandableGroupBox();
            this.cellReferencePane = new WelraTro.ReportDesigner.Forms.CellReferencePane();
            Infragistics.Win.Misc.UltraExpandableGroupBoxPanel ultraExpandableGroupBoxPanel2 = new Infragistics.Win.Misc.UltraExpandableGroupBoxPanel();
            System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            ultraExpandableGroupBoxPanel2.SuspendLayout();
            flowLayoutPanel1.SuspendLayout();
            this.historicalPane.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraExpandableGroupOptional)).BeginInit();
            this.ultraExpandableGroupOptional.SuspendLayout();
            this.SuspendLayout();
            // 
            // ultraExpandableGroupBoxPanel2
            // 
            resources.ApplyResources(ultraExpandableGroupBoxPanel2, "ultraExpandableGroupBoxPanel2");
            ultraExpandableGroupBoxPanel2.Controls.Add(this.Filters);
            ultraExpandableGroupBoxPanel2.Name = "ultraExpandableGroupBoxPanel2";
            // 
            // Filters
            // 
            resources.ApplyResources(this.Filters, "Filters");
            this.Filters.Name = "Filters";
            this.Filters.ViewStyle = Infragistics.Win.Misc.GroupBoxViewStyle.Office2003;
            // 
            // flowLayoutPanel1
            // 
            flowLayoutPanel1.Controls.Add(this.historicalReferenceData);
            flowLayoutPanel1.Controls.Add(this.rangeReferenceData);
            resources.ApplyResources(flowLayoutPanel1, "flowLayoutPanel1");
            flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // historicalReferenceData
            // 
            resources.ApplyResources(this.historicalReferenceData, "historicalReferenceData");
            this.historicalReferenceData.Checked = true;
            this.historicalReferenceData.Name = "historicalReferenceData";
            this.historicalReferenceData.TabStop = true;
            this.historicalReferenceData.UseVisualStyleBackColor = true;
            this.historicalReferenceData.Click += new System.EventHandler(this.historicalReferenceData_Click);
            // 
            // rangeReferenceData
            // 
            resources.ApplyResources(this.rangeReferenceData, "rangeReferenceData");
            this.rangeReferenceData.Name = "rangeReferenceData";
            this.rangeReferenceData.UseVisualStyleBackColor = true;
            this.rangeReferenceData.Click += new System.EventHandler(this.historicalReferenceData_Click);
            // 
            // historicalPane
            // 
            resources.ApplyResources(this.historicalPane, "historicalPane");
            this.historicalPane.Controls.Add(this.Measure, 0, 0);
            this.historicalPane.Controls.Add(this.Options, 0, 1);
            this.historicalPane.Controls.Add(this.ultraExpandableGroupOptional, 0, 2);
            this.historicalPane.Name = "historicalPane";
            // 
            // ultraExpandableGroupOptional
            // 
            this.ultraExpandableGroupOptional.BorderStyle = Infragistics.Win.Misc.GroupBoxBorderStyle.Default;
            this.ultraExpandableGroupOptional.Controls.Add(ultraExpandableGroupBoxPanel2);
            resources.ApplyResources(this.ultraExpandableGroupOptional, "ultraExpandableGroupOptional");
            this.ultraExpandableGroupOptional.Expanded = false;
            this.ultraExpandableGroupOptional.ExpandedSize = new System.Drawing.Size(578, 151);
            this.ultraExpandableGroupOptional.HeaderClickAction = Infragistics.Win.Misc.GroupBoxHeaderClickAction.ToggleExpansion;
            this.ultraExpandableGroupOptional.Name = "ultraExpandableGroupOptional";
            this.ultraExpandableGroupOptional.UseAppStyling = false;
            // 
            // Measure
            // 
            resources.ApplyResources(this.Measure, "Measure");
            this.Measure.Name = "Measure";
            // 
            // Options
            // 
            resources.ApplyResources(this.Options, "Options");
            this.Options.Name = "Options";
            // 
            // cellReferencePane
            // 
            this.cellReferencePane.Bounds = null;
            resources.ApplyResources(this.cellReferencePane, "cellReferencePane");
            this.cellReferencePane.Name = "cellReferencePane";
            this.cellReferencePane.Range = null;
            this.cellReferencePane.RangeSelector = null;
            this.cellReferencePane.CellReferenceChanged += new System.EventHandler<WelraTro.ReportDesigner.Forms.CellReferenceChangedEventArgs>(this.cellReferencePane_CellReferenceChanged);
            // 
            // ReferenceDataPane
            //             
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.historicalPane);
            this.Controls.Add(this.cellReferencePane);
            this.Controls.Add(flowLayoutPanel1);
            this.DoubleBuffered = true;
            this.Name = "ReferenceDataPane";
            ultraExpandableGroupBoxPanel2.ResumeLayout(false);
            flowLayoutPanel1.ResumeLayout(false);
            flowLayoutPanel1.PerformLayout();
            this.historicalPane.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraExpandableGroupOptional)).EndInit();
            this.ultraExpandableGroupOptional.ResumeLayout(false);
            this.ultraExpandableGroupOptional.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components;
		#endregion Component Designer generated code

        private WelraTro.Controls.TableLayoutPanelEx historicalPane;
        MeasurePane Measure;
        ReferencePeriodPane Options;
        private Infragistics.Win.Misc.UltraExpandableGroupBox ultraExpandableGroupOptional;
        internal WelraTro.Controls.Report.FiltersPanel Filters;
        private CellReferencePane cellReferencePane;
        private RadioButton historicalReferenceData;
        private RadioButton rangeReferenceData;
    }
}
