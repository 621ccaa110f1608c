/*
 * A dialog for editing a KPI set. At the set level it edits the display name and description; for
 * each KPI it edits the display name, description, formula mode, measure and formula. The list
 * control reports the selected node, and the form makes that node CurrentNode; the CurrentNode
 * setter rebinds the description and formula boxes to that node. Each edit goes through
 * SetKpiUpdated, which enables OK and raises KpiUpdated. On OK, m_ok_Click validates the names
 * first, and FormClosing then fills in the set name and rewrites each KPI name into the form
 * "SetName.KpiName".
 */
using Infragistics.Win.Misc;
using WelraTro.Framework;
using WelraTro.Reporting;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace WelraTro.Controls.Configuration
{
	/// <summary>
	/// This class is used to maintain a <see cref="KpiSetInfo"/> object.
	/// </summary>
	public class KpiSetEditor : Form
	{
		/// <summary>
		/// Must be non-null by Load, which throws otherwise; RefreshDataBindings reads its
		/// MetaInfoService and DataSource.
		/// </summary>
		private ConfigurationContext m_context;

		/// <summary>
		/// Edits to the set and KPI names are written straight into this object as the user works.
		/// </summary>
		private KpiSetInfo m_kpiSet;

		/// <summary>
		/// Only used to construct the KpiEditor when the formula is edited.
		/// </summary>
		private readonly string _integrationName;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Button m_ok;
		private ListHeader m_listHeader;
		private System.Windows.Forms.TextBox m_SetDescription;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox m_SetDisplayName;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.SplitContainer m_baseSplitContainer;
		private KpiListControl m_kpiListControl;
		private UltraGroupBox ugp_Properties;
		private System.Windows.Forms.TextBox m_Formula;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox m_Description;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox m_DisplayName;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton m_FormulaMeasureBased;
		private System.Windows.Forms.RadioButton m_FormulaExpressionBased;
		private System.Windows.Forms.Panel m_measureBasedOptions;
		private System.Windows.Forms.TextBox m_Measure;
		public System.Windows.Forms.Button EditMeasureButton;
		public System.Windows.Forms.Button EditFormulaButton;
		private System.Windows.Forms.Label m_MeasureLabel;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label m_Name;
		private System.Windows.Forms.Label label3;


		private ConfigurationContext Context
		{
			get { return m_context; }
		}

		/// <summary>
		/// The maintained KPI set.
		/// </summary>
		public KpiSetInfo KpiSet { get { return m_kpiListControl.KpiSet; } }

		private KpiNode _currentNode;

		/// <summary>
		/// The currently selected KPI element.
		/// </summary>
		private KpiNode CurrentNode
		{
			get { return _currentNode; }
			set
			{
				_currentNode = value;
				// Rebinding here moves the description and formula bindings to the new node;
				// without it, edits would keep flowing into the previously selected node.
				RefreshDataBindings();
			}
		}
		/// <summary>
		/// The current Kpis have been updated.
		/// </summary>
		public event KpiSetChangedEventHandler KpiUpdated;



		/// <summary>
		/// Creates the KPI set editor instance.
		/// </summary>
		/// <param name="context">The editor context.</param>
		/// <param name="kpiSet">The KPI set to be edited.</param>
		/// <param name="integrationName">The integration name for the KPI</param>
		public KpiSetEditor(ConfigurationContext context, KpiSetInfo kpiSet, string integrationName)
		{
			InitializeComponent();

			m_context = context;
			m_kpiSet = kpiSet;
			_integrationName = integrationName;

			m_listHeader.Image = Resources.Img_gauge_32;
			EditMeasureButton.Image = Resources.Img_document_edit_16;
			EditFormulaButton.Image = Resources.Img_document_edit_16;
		}

		private void KpiDialog_Load(object sender, EventArgs e)
		{
			if (Context == null)
			{
				throw new InvalidOperationException("Context not set");
			}

			// The list is filled before the set text boxes are loaded.
			m_kpiListControl.Init(m_kpiSet);

			m_SetDisplayName.Text = m_kpiSet.DisplayName;
			m_SetDescription.Text = m_kpiSet.Description;
		}

		private void m_SetName_TextChanged(object sender, EventArgs e)
		{
			// Wired to Leave on both set text boxes, so leaving a box without any change does not
			// mark the set as updated.
			if (m_kpiSet.DisplayName != m_SetDisplayName.Text || m_kpiSet.Description != m_SetDescription.Text)
			{
				m_kpiSet.DisplayName = m_SetDisplayName.Text;
				m_kpiSet.Description = m_SetDescription.Text;

				//Ensure that kpi name still unique!
				foreach (var kpiNode in m_kpiSet.Kpis)
				{
					if (!string.IsNullOrWhiteSpace(kpiNode.Name))
					{
						// Keeps only the last dot-separated segment and prefixes the set's Name,
						// not the display name just edited; with Name "Sales",
						// "Old.Region.Revenue" becomes "Sales.Revenue".
						string name = kpiNode.Name.Split('.').Last();
						kpiNode.Name = $"{m_kpiSet.Name}.{name}";
					}
				}

				SetKpiUpdated();
			}
		}

		private void SetKpiNameUpdated(object sender, EventArgs e)
		{
			// Wired to Leave on the KPI display-name box and dereferences CurrentNode without a
			// null check.
			if (CurrentNode.DisplayName != m_DisplayName.Text)
			{
				CurrentNode.DisplayName = m_DisplayName.Text;

				m_kpiListControl.UpdateNodeNames();

				SetKpiUpdated();
			}
		}

		private string CalculateKpiName(string displayName)
		{
			// Example: if GetValidName returns "Net Margin" in set "Fin", the spaces are dropped
			// and the result is "Fin.NetMargin".
			string name = KpiNode.GetValidName(displayName).Replace(" ", "");
			return $"{m_kpiSet.Name}.{name}";
		}

		private void SetKpiUpdated(object sender, EventArgs e)
		{
			SetKpiUpdated();
		}

		private void SetKpiUpdated()
		{
			// OK is enabled by any change, and nothing in this form disables it again.
			m_ok.Enabled = true;

			if (CurrentNode != null && CurrentNode.IsValid)
			{
				m_kpiListControl.ResetNodeImages();
			}

			if (KpiUpdated != null)
			{
				KpiUpdated(this, new KpiSetChangedEventArgs());
			}
		}

		private void m_kpiListControl_KpiUpdated(object sender, KpiSetChangedEventArgs e)
		{
			// Re-reads the current node into the form after the list reports a change; a null node
			// is ignored there.
			SelectedNodeChange(CurrentNode);

			SetKpiUpdated();
		}

		private void m_kpiListControl_SelectedNodeChanged(object sender, SelectedNodeChangedEventArgs e)
		{
			// Nodes that are not KpiNode become null and leave the form unchanged.
			KpiNode node = e.Node as KpiNode;
			SelectedNodeChange(node);
		}

		private void SelectedNodeChange(KpiNode node)
		{
			if (node != null)
			{
				CurrentNode = node;

				m_DisplayName.Text = CurrentNode.DisplayName;
				m_Name.Text = CurrentNode.Name;

				// An Unknown mode is stored back as Expressions, so one radio button always
				// matches the node.
				if (CurrentNode.KpiFormulaMode == KpiFormulaMode.Unknown)
				{
					CurrentNode.KpiFormulaMode = KpiFormulaMode.Expressions;
				}

				if (CurrentNode.KpiFormulaMode == KpiFormulaMode.Expressions)
				{
					// Setting Checked raises FormulaMode_CheckedChanged, which resets
					// mode-specific fields on CurrentNode and calls back into this method; on that
					// second pass the button is already checked, so no further event fires.
					m_FormulaExpressionBased.Checked = true;
				}
				else if (CurrentNode.KpiFormulaMode == KpiFormulaMode.Measures)
				{
					m_FormulaMeasureBased.Checked = true;
				}

				ugp_Properties.Visible = true;

				ugp_Properties.Text = string.Format(Resources.KPIProperties, _currentNode.Name);

				// Formula editing is allowed once a measure is set or when the node is in measures
				// mode.
				EditFormulaButton.Enabled = !string.IsNullOrWhiteSpace(CurrentNode.Measure) || CurrentNode.KpiFormulaMode == KpiFormulaMode.Measures;

				m_DisplayName.Focus();
			}
		}

		public void RefreshDataBindings()
		{
			if (CurrentNode != null)
			{
				// Clear comes before Add because WinForms rejects two bindings to the same "Text"
				// property of one control.
				m_Description.DataBindings.Clear();
				m_Description.DataBindings.Add("Text", CurrentNode, "Description");

				// The measure box is not bound; it shows the module's display name, or the raw
				// measure name when no module info is found.
				var moduleInfo = m_context.MetaInfoService.GetMetaInfo(m_context.DataSource).GetModuleInfo(CurrentNode.Measure);
				var measureName = moduleInfo != null ? moduleInfo.GetDisplayName() : CurrentNode.Measure;

				m_Measure.Text = measureName;

				m_Formula.DataBindings.Clear();
				m_Formula.DataBindings.Add("Text", CurrentNode, "Formula");
			}
		}

		private void EditMeasureButton_Click(object sender, EventArgs e)
		{
			MeasureSelector measureSelector = new MeasureSelector(Context, CurrentNode.Measure)
			{
				OnlyShowFactsets = false
			};

			if (DialogResult.OK == measureSelector.ShowDialog(this))
			{
				// Compared before assigning, so reselecting the same measure does not mark the set
				// as changed.
				if (CurrentNode.Measure != measureSelector.SelectedMeasureName)
				{
					SetKpiUpdated();
				}

				CurrentNode.Measure = measureSelector.SelectedMeasureName;

				RefreshDataBindings();

				EditFormulaButton.Enabled = !string.IsNullOrWhiteSpace(CurrentNode.Measure);
			}
		}

		private void FormulaMode_CheckedChanged(object sender, EventArgs e)
		{
			// The measure panel is enabled when the measure-based option is unchecked.
			m_measureBasedOptions.Enabled = !m_FormulaMeasureBased.Checked;

			// A switch fires this handler for both radio buttons. Expressions mode drops
			// DefaultFactset; measures mode installs a new ExpressionSetReference and clears
			// Measure.
			if (m_FormulaExpressionBased.Checked)
			{
				CurrentNode.KpiFormulaMode = KpiFormulaMode.Expressions;
				CurrentNode.DefaultFactset = null;
			}

			if (m_FormulaMeasureBased.Checked)
			{
				CurrentNode.KpiFormulaMode = KpiFormulaMode.Measures;
				CurrentNode.DefaultExpressionSet = new ExpressionSetReference();
				CurrentNode.Measure = null;
			}

			SelectedNodeChange(CurrentNode);
		}

		private void KpiSetEditor_FormClosing(object sender, FormClosingEventArgs e)
		{
			// m_ok_Click runs first and sets DialogResult to None on validation failure, which
			// skips this block.
			if (this.DialogResult == DialogResult.OK)
			{
				if (string.IsNullOrWhiteSpace(m_kpiSet.Name))
				{
					// With no Name, one is derived from the display name; a null display name is
					// treated as empty.
					m_kpiSet.Name = KpiNode.GetValidName(m_kpiSet.DisplayName ?? string.Empty);
				}

				if (string.IsNullOrWhiteSpace(m_kpiSet.Name))
				{
					MsgBox.WarningBox(this, Resources.KpiSetEmpty);

					this.DialogResult = DialogResult.None;
					return;
				}
				else
				{
					foreach (KpiNode kpi in m_kpiSet.Kpis)
					{
						// Same rule as ValidateKpiNames: "Sales." has an empty last segment and is
						// recalculated from DisplayName, while "Old.Revenue" in set "Sales"
						// becomes "Sales.Revenue".
						var names = kpi.Name.Split('.');

						if (string.IsNullOrWhiteSpace(names.Last()))
						{
							kpi.Name = CalculateKpiName(kpi.DisplayName);
						}
						else if (names.First() != m_kpiSet.Name)
						{
							kpi.Name = $"{m_kpiSet.Name}.{names.Last()}";
						}
					}
				}
			}
		}

		private void EditFormulaButton_Click(object sender, EventArgs e)
		{
			try
			{
				KpiEditor kpiEditor = new KpiEditor(Context, CurrentNode, this._integrationName);

				// The finally block resets the wait cursor, even when constructing or showing the
				// editor throws.
				this.UseWaitCursor = true;
				if (DialogResult.OK == kpiEditor.ShowDialog(this))
				{
					this.SetKpiUpdated();
					this.RefreshDataBindings();
				}
			}
			catch (Exception ex)
			{
				// Failures are logged with event id 1001 and then shown to the user.
				EventLogger.LogError(ex.Message, 1001, ex);
				InfoBox.Show(this, ex);
			}
			finally
			{
				this.UseWaitCursor = false;
			}
		}

		private void m_ok_Click(object sender, EventArgs e)
		{
			//validate duplicate kpi names and no/empty DisplayNames
			if (!ValidateKpiNames(out ItemNode errorNode, out string errorMessage))
			{
				// Button.OnClick assigns DialogResult.OK before Click runs, so resetting it to
				// None here keeps the dialog open on the offending node.
				m_kpiListControl.SetSelectedNode(errorNode);
				DialogResult = DialogResult.None;

				MsgBox.ErrorBox(this, errorMessage);

				m_DisplayName.Focus();
			}
			else
			{
				foreach (var kpi in m_kpiSet.Kpis)
				{
					// Stops at the first invalid KPI and refreshes node images so the error shows
					// in the list.
					if (!((KpiNode)kpi).IsValid)
					{
						m_kpiListControl.ResetNodeImages();
						MsgBox.WarningBox(this, Resources.KpiErrorInKpiDefinition);

						DialogResult = DialogResult.None;
						return;
					}
				}
			}
		}


		/// <summary>
		/// Will also calculate KPI names
		/// </summary>
		private bool ValidateKpiNames(out ItemNode errorNode, out string errorMessage)
		{
			// Names are computed as in FormClosing, but only a prefix mismatch writes the
			// corrected name back to the KPI.
			errorNode = null;
			errorMessage = null;
			HashSet<string> names = new HashSet<string>();

			foreach (var kpi in m_kpiSet.Kpis)
			{
				// Only a null or empty display name fails here; a whitespace-only name passes.
				if (string.IsNullOrEmpty(kpi.DisplayName))
				{
					errorMessage = Resources.NoKpiName;
					errorNode = kpi;

					return false;
				}

				var fullnames = kpi.Name.Split('.');
				string name;
				if (string.IsNullOrWhiteSpace(fullnames.Last()))
				{
					name = CalculateKpiName(kpi.DisplayName);
				}
				else if (fullnames.First() != m_kpiSet.Name)
				{
					name = kpi.Name = m_kpiSet.Name + "." + fullnames.Last();
				}
				else
				{
					name = kpi.Name;
				}

				// The default string comparer is case-sensitive. "Sales.Revenue" and "Old.Revenue"
				// both resolve to "Sales.Revenue" and fail as duplicates.
				if (names.Contains(name))
				{
					errorMessage = Resources.NoUniqueKpiName;
					errorNode = kpi;

					return false;
				}

				names.Add(name);
			}

			return true;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			// components owns toolTip1, so disposing it releases the tooltip.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Besides layout, this wires the handlers: Leave on the set boxes and the KPI display
		/// name, TextChanged on the description, CheckedChanged on both radios, plus OK click,
		/// FormClosing and Load. The cancel button is local, and closes the dialog as CancelButton.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.Button m_cancel;
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(KpiSetEditor));
			this.m_baseSplitContainer = new System.Windows.Forms.SplitContainer();
			this.ugp_Properties = new Infragistics.Win.Misc.UltraGroupBox();
			this.m_Name = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.m_Formula = new System.Windows.Forms.TextBox();
			this.EditFormulaButton = new System.Windows.Forms.Button();
			this.m_measureBasedOptions = new System.Windows.Forms.Panel();
			this.EditMeasureButton = new System.Windows.Forms.Button();
			this.m_Measure = new System.Windows.Forms.TextBox();
			this.m_MeasureLabel = new System.Windows.Forms.Label();
			this.m_Description = new System.Windows.Forms.TextBox();
			this.m_DisplayName = new System.Windows.Forms.TextBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.m_FormulaMeasureBased = new System.Windows.Forms.RadioButton();
			this.m_FormulaExpressionBased = new System.Windows.Forms.RadioButton();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.panel2 = new System.Windows.Forms.Panel();
			this.m_ok = new System.Windows.Forms.Button();
			this.m_SetDescription = new System.Windows.Forms.TextBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.label2 = new System.Windows.Forms.Label();
			this.m_SetDisplayName = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.m_kpiListControl = new KpiListControl();
			this.m_listHeader = new ListHeader();
			m_cancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.m_baseSplitContainer)).BeginInit();
			this.m_baseSplitContainer.Panel1.SuspendLayout();
			this.m_baseSplitContainer.Panel2.SuspendLayout();
			this.m_baseSplitContainer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ugp_Properties)).BeginInit();
			this.ugp_Properties.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.m_measureBasedOptions.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_cancel
			// 
			resources.ApplyResources(m_cancel, "m_cancel");
			m_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			m_cancel.Name = "m_cancel";
			m_cancel.UseVisualStyleBackColor = true;
			// 
			// m_baseSplitContainer
			// 
			resources.ApplyResources(this.m_baseSplitContainer, "m_baseSplitContainer");
			this.m_baseSplitContainer.Name = "m_baseSplitContainer";
			// 
			// m_baseSplitContainer.Panel1
			// 
			this.m_baseSplitContainer.Panel1.Controls.Add(this.m_kpiListControl);
			// 
			// m_baseSplitContainer.Panel2
			// 
			this.m_baseSplitContainer.Panel2.Controls.Add(this.ugp_Properties);
			resources.ApplyResources(this.m_baseSplitContainer.Panel2, "m_baseSplitContainer.Panel2");
			// 
			// ugp_Properties
			// 
			this.ugp_Properties.Controls.Add(this.m_Name);
			this.ugp_Properties.Controls.Add(this.label3);
			this.ugp_Properties.Controls.Add(this.groupBox2);
			this.ugp_Properties.Controls.Add(this.m_measureBasedOptions);
			this.ugp_Properties.Controls.Add(this.m_Description);
			this.ugp_Properties.Controls.Add(this.m_DisplayName);
			this.ugp_Properties.Controls.Add(this.groupBox1);
			this.ugp_Properties.Controls.Add(this.label5);
			this.ugp_Properties.Controls.Add(this.label4);
			resources.ApplyResources(this.ugp_Properties, "ugp_Properties");
			this.ugp_Properties.Name = "ugp_Properties";
			// 
			// m_Name
			// 
			resources.ApplyResources(this.m_Name, "m_Name");
			this.m_Name.BackColor = System.Drawing.Color.Transparent;
			this.m_Name.Name = "m_Name";
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.BackColor = System.Drawing.Color.Transparent;
			this.label3.Name = "label3";
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.BackColor = System.Drawing.Color.Transparent;
			this.groupBox2.Controls.Add(this.EditFormulaButton);
			this.groupBox2.Controls.Add(this.m_Formula);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// m_Formula
			// 
			resources.ApplyResources(this.m_Formula, "m_Formula");
			this.m_Formula.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.m_Formula.Name = "m_Formula";
			this.m_Formula.ReadOnly = true;
			// 
			// EditFormulaButton
			// 
			resources.ApplyResources(this.EditFormulaButton, "EditFormulaButton");
			this.EditFormulaButton.Name = "EditFormulaButton";
			this.EditFormulaButton.Click += new System.EventHandler(this.EditFormulaButton_Click);
			// 
			// m_measureBasedOptions
			// 
			resources.ApplyResources(this.m_measureBasedOptions, "m_measureBasedOptions");
			this.m_measureBasedOptions.BackColor = System.Drawing.Color.Transparent;
			this.m_measureBasedOptions.Controls.Add(this.EditMeasureButton);
			this.m_measureBasedOptions.Controls.Add(this.m_Measure);
			this.m_measureBasedOptions.Controls.Add(this.m_MeasureLabel);
			this.m_measureBasedOptions.Name = "m_measureBasedOptions";
			// 
			// EditMeasureButton
			// 
			resources.ApplyResources(this.EditMeasureButton, "EditMeasureButton");
			this.EditMeasureButton.Name = "EditMeasureButton";
			this.EditMeasureButton.Click += new System.EventHandler(this.EditMeasureButton_Click);
			// 
			// m_Measure
			// 
			resources.ApplyResources(this.m_Measure, "m_Measure");
			this.m_Measure.Name = "m_Measure";
			this.m_Measure.ReadOnly = true;
			// 
			// m_MeasureLabel
			// 
			resources.ApplyResources(this.m_MeasureLabel, "m_MeasureLabel");
			this.m_MeasureLabel.BackColor = System.Drawing.Color.Transparent;
			this.m_MeasureLabel.Name = "m_MeasureLabel";
			// 
			// m_Description
			// 
			resources.ApplyResources(this.m_Description, "m_Description");
			this.m_Description.Name = "m_Description";
			this.m_Description.TextChanged += new System.EventHandler(this.SetKpiUpdated);
			// 
			// m_DisplayName
			// 
			resources.ApplyResources(this.m_DisplayName, "m_DisplayName");
			this.m_DisplayName.Name = "m_DisplayName";
			this.m_DisplayName.Leave += new System.EventHandler(this.SetKpiNameUpdated);
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.BackColor = System.Drawing.Color.Transparent;
			this.groupBox1.Controls.Add(this.m_FormulaMeasureBased);
			this.groupBox1.Controls.Add(this.m_FormulaExpressionBased);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// m_FormulaMeasureBased
			// 
			resources.ApplyResources(this.m_FormulaMeasureBased, "m_FormulaMeasureBased");
			this.m_FormulaMeasureBased.Name = "m_FormulaMeasureBased";
			this.m_FormulaMeasureBased.TabStop = true;
			this.toolTip1.SetToolTip(this.m_FormulaMeasureBased, resources.GetString("m_FormulaMeasureBased.ToolTip"));
			this.m_FormulaMeasureBased.UseVisualStyleBackColor = true;
			this.m_FormulaMeasureBased.CheckedChanged += new System.EventHandler(this.FormulaMode_CheckedChanged);
			// 
			// m_FormulaExpressionBased
			// 
			resources.ApplyResources(this.m_FormulaExpressionBased, "m_FormulaExpressionBased");
			this.m_FormulaExpressionBased.Name = "m_FormulaExpressionBased";
			this.m_FormulaExpressionBased.TabStop = true;
			this.toolTip1.SetToolTip(this.m_FormulaExpressionBased, resources.GetString("m_FormulaExpressionBased.ToolTip"));
			this.m_FormulaExpressionBased.UseVisualStyleBackColor = true;
			this.m_FormulaExpressionBased.CheckedChanged += new System.EventHandler(this.FormulaMode_CheckedChanged);
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.BackColor = System.Drawing.Color.Transparent;
			this.label5.Name = "label5";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.BackColor = System.Drawing.Color.Transparent;
			this.label4.Name = "label4";
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.SystemColors.Control;
			this.panel2.Controls.Add(this.m_ok);
			this.panel2.Controls.Add(m_cancel);
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Name = "panel2";
			// 
			// m_ok
			// 
			resources.ApplyResources(this.m_ok, "m_ok");
			this.m_ok.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_ok.Name = "m_ok";
			this.m_ok.UseVisualStyleBackColor = true;
			this.m_ok.Click += new System.EventHandler(this.m_ok_Click);
			// 
			// m_SetDescription
			// 
			resources.ApplyResources(this.m_SetDescription, "m_SetDescription");
			this.m_SetDescription.Name = "m_SetDescription";
			this.m_SetDescription.Leave += new System.EventHandler(this.m_SetName_TextChanged);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.m_SetDescription);
			this.panel1.Controls.Add(this.label2);
			this.panel1.Controls.Add(this.m_SetDisplayName);
			this.panel1.Controls.Add(this.label1);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// m_SetDisplayName
			// 
			resources.ApplyResources(this.m_SetDisplayName, "m_SetDisplayName");
			this.m_SetDisplayName.Name = "m_SetDisplayName";
			this.m_SetDisplayName.Leave += new System.EventHandler(this.m_SetName_TextChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// m_kpiListControl
			// 
			this.m_kpiListControl.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
			resources.ApplyResources(this.m_kpiListControl, "m_kpiListControl");
			this.m_kpiListControl.Name = "m_kpiListControl";
			this.m_kpiListControl.SelectedKpiChanged += new SelectedNodeChangedEventHandler(this.m_kpiListControl_SelectedNodeChanged);
			this.m_kpiListControl.KpiUpdated += new KpiSetChangedEventHandler(this.m_kpiListControl_KpiUpdated);
			// 
			// m_listHeader
			// 
			resources.ApplyResources(this.m_listHeader, "m_listHeader");
			this.m_listHeader.Image = null;
			this.m_listHeader.Name = "m_listHeader";
			this.m_listHeader.TabStop = false;
			// 
			// KpiSetEditor
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = m_cancel;
			this.Controls.Add(this.m_baseSplitContainer);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.m_listHeader);
			this.Controls.Add(this.panel2);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "KpiSetEditor";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.KpiSetEditor_FormClosing);
			this.Load += new System.EventHandler(this.KpiDialog_Load);
			this.m_baseSplitContainer.Panel1.ResumeLayout(false);
			this.m_baseSplitContainer.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_baseSplitContainer)).EndInit();
			this.m_baseSplitContainer.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.ugp_Properties)).EndInit();
			this.ugp_Properties.ResumeLayout(false);
			this.ugp_Properties.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.m_measureBasedOptions.ResumeLayout(false);
			this.m_measureBasedOptions.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);
		}
	}

	/// <summary>
	/// Event arguments for KPI updates.
	/// </summary>
	public class KpiSetChangedEventArgs : System.EventArgs
	{
	}
}
