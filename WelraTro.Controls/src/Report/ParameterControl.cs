/*
 * Builds the WinForms editors for report parameters. An abstract base owns a table panel that each
 * subclass fills with a header label and one or more input controls. Each subclass then maps a
 * ParameterValue in through Data and hands its raw value out through Value. The base relays edits
 * and lookup requests through ParameterChanged and ParameterLookup, stamping the control's Name as
 * the parameter name. Clicking the header hides or shows every control after the first, so
 * subclasses add their label before anything else. The tree editors rebuild a hierarchy from flat,
 * level-tagged items with a stack.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

using WelraTro.Reporting;
using WelraTro.Reporting.Report.Definition;
using WelraTro.Reporting.Rql;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Forms;

namespace WelraTro.Controls.Report {

	/// <summary>
	/// Base editor: the first child of tablePanel acts as the header, and ValidateParameter judges
	/// blankness from whatever Value a subclass returns.
	/// </summary>
	public abstract class ParameterControl : UserControl {

		/// <summary>
		/// Initial collapsed state copied from the parameter definition; it is applied once, at
		/// Load, and only when Collapsible is true.
		/// </summary>
		private bool m_collapsed;

		protected bool m_leavesOnly;

		private System.ComponentModel.IContainer components;

		public bool Collapsible { get; set; } = true;

		/// <summary>
		/// Write-only: subclasses bind lookup lists and the current value here; there is no way to
		/// read a ParameterValue back.
		/// </summary>
		public abstract ParameterValue Data { set; }

		/// <summary>
		/// Raw value read by ValidateParameter, where null, an empty string or an empty array count
		/// as blank.
		/// </summary>
		public abstract object Value { get; }

		/// <summary>
		/// Half the caption height; ParameterRadio adds it twice as vertical padding around its
		/// button panel.
		/// </summary>
		internal static readonly int EXTRA_HEIGHT = SystemInformation.CaptionHeight / 2;

		/// <summary>
		/// Two thirds of the caption height with integer division, e.g. a caption of 23 gives 46 /
		/// 3 = 15; used as the separator's group box height.
		/// </summary>
		internal static readonly int MINIMAL_HEIGHT = (SystemInformation.CaptionHeight * 2) / 3;



		/// <summary>
		/// Raised through DoParameterPostback with ParameterName already set to this control's
		/// Name.
		/// </summary>
		internal event ParameterChangedEventHandler ParameterChanged;

		internal event ParameterLookupEventHandler ParameterLookup;

		protected TableLayoutPanel tablePanel;

		/// <summary>
		/// Copies the definition's flags, then defers the header setup to Load, so a Collapsible
		/// value set after construction is still honoured.
		/// </summary>
		public ParameterControl(Parameter info) {

			InitializeComponent();
            // Drops any rows and row styles that came from resources, so only controls added
            // through AddControl shape the layout.
            this.tablePanel.RowCount = 0;
            this.tablePanel.RowStyles.Clear();
            this.AllowBlank = info.AllowBlank;
			this.m_collapsed = info.Collapsed;
			this.m_leavesOnly = info.LeavesOnly;
			this.Load += new EventHandler(ParameterControl_Load);
		}

		/// <summary>
		/// Runs after all constructors, when the header label already exists in the table panel.
		/// </summary>
		private void ParameterControl_Load(object sender, EventArgs e) {
			//Set the flag This way the compact part of the label is painted properly
			GradientLabel label = this.tablePanel.Controls[0] as GradientLabel;
			// Editors whose first child is not a GradientLabel, such as the separator, plain label
			// or check box, get no collapse behaviour.
			if (label == null) {
				return;
			}

			label.Collapsible = this.Collapsible;
			// Only pushes true; an editor that starts expanded leaves the label in its default
			// state.
			if (this.Collapsible && m_collapsed) {
				label.Collapsed = m_collapsed;
			}
		}

		public bool AllowBlank { get; set; }

		/// <summary>
		/// Adds the control to the next cell of the table panel; undocked controls are anchored
		/// top, left and right so they stretch with the panel's width.
		/// </summary>
		protected void AddControl(Control ctl) {
			if (ctl.Dock == DockStyle.None) {
				ctl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			}
			this.tablePanel.Controls.Add(ctl);
		}

		protected Control AddLabel(Parameter info) {
			return this.AddLabel(info.Prompt, info.Description);
		}

		protected Control AddLabel(Parameter info, bool fHeader) {
			return this.AddLabel(info.Prompt, info.Description, fHeader);
		}

		protected Control AddLabel(string text, string description) {
			return this.AddLabel(text, description, true);
		}

		/// <summary>
		/// Builds the gradient header, wires its collapse toggle and tooltip, and adds it to the
		/// table; callers rely on it being the first control they add.
		/// </summary>
		protected Control AddLabel(string text, string description, bool fHeader) {
			GradientLabel label = new GradientLabel {
				GradientMode = LinearGradientMode.Horizontal,
				GradientStyle = GradientLabelStyle.TwoColor,
				GradientColor1 = Color.FromArgb(213, 228, 232),
				GradientColor2 = Color.FromArgb(255, 255, 255),
				ForeColor = Color.FromArgb(21, 66, 139),
				AutoEllipsis = true,
				TextAlign = ContentAlignment.MiddleLeft,
				Text = text,
			};
			label.CollapsedChanged += lbl_ExpandedStateChanged;
			this.AddTooltip(label, description);
			if (fHeader) {
				// Header labels switch to a 10 point regular face of the same family; non-header
				// labels keep the inherited font.
				Font boldFont = new Font(label.Font.Name, 10, FontStyle.Regular);
				label.Font = boldFont;
			}
			this.AddControl(label);
			return label;
		}

		private void lbl_ExpandedStateChanged(object sender, EventArgs e) {
			// The label reports its new Collapsed state, so it is negated: collapsed true means
			// expand false, which hides the body controls.
			bool collapsed = !((GradientLabel)sender).Collapsed;
			this.Expand(collapsed);
		}

		private void Expand(bool expand) {
			// set the focus on the first control so the collapsing won't make the
			// scrollbar jump to the last control focused (eg a list control with selected item)
			this.tablePanel.Controls[0].Focus();
			// Starts at index 1 so the header itself stays visible and can be clicked again.
			for (int i = 1; i < this.tablePanel.Controls.Count; i++) {
				this.tablePanel.Controls[i].Visible = expand;
			}
		}

		protected void AddTooltip(Control ctl, string description) {
			if (!string.IsNullOrEmpty(description)) {
				// Each call creates its own balloon ToolTip; a null or empty description adds
				// none.
				new ToolTip { IsBalloon = true }.SetToolTip(ctl, description);
			}
		}

		/// <summary>
		/// Adapter with the plain EventHandler signature, so standard control events such as
		/// Validated or CheckedChanged can be wired directly to a postback.
		/// </summary>
		protected void DoParameterPostback(object sender, EventArgs e) {
			this.DoParameterPostback(sender, new ParameterChangedEventArgs());
		}

		protected void DoParameterPostback(object sender, ParameterChangedEventArgs e) {
			// With no subscriber nothing happens, and the name is not stamped on the arguments.
			if (this.ParameterChanged != null) {
				e.ParameterName = this.Name;
				this.ParameterChanged(this, e);
			}
		}

		/// <summary>
		/// Lets the lookup edit's data manager ask the host for lookup data; the handler fills in
		/// the event's Result.
		/// </summary>
		protected void DoParameterLookup(object sender, ParameterLookupEventArgs e) {
			if (this.ParameterLookup != null) {
				e.ParameterName = this.Name;
				this.ParameterLookup(this, e);
			}
		}

		/// <summary>
		/// Returns true only when a lookup list was bound. The data source is cleared first, so a
		/// plain ParameterValue leaves the list empty and returns false.
		/// </summary>
		protected bool SetLookup(ListControl list, ParameterValue value) {
			list.DataSource = null;
			ParameterValueLookup lookupValue = value as ParameterValueLookup;
			if (lookupValue != null && lookupValue.LookupValues != null) {
				list.DataSource = lookupValue.LookupValues;
				// Items are shown by their Name property and yield their Value property through
				// SelectedValue.
				list.DisplayMember = "Name";
				list.ValueMember = "Value";
				return true;
			}
			return false;
		}

		/// <summary>
		/// With AllowBlank set, this always passes. Otherwise a string Value is first run through
		/// the replacer, and a result of "" fails. Non-string scalars such as false or 0 pass.
		/// </summary>
		protected internal virtual bool ValidateParameter(IStringReplacer replacer) {
			if (!this.AllowBlank) {
				object value = this.Value;
				if (replacer != null && value is string) {
					value = replacer.Replace((string)value);
				}
				if (value == null || value as string == string.Empty) {
					return false;
				}
				Array list = value as Array;
				// Covers multi-selection editors: an empty array, e.g. a checked list with nothing
				// ticked, counts as blank.
				if (list != null && list.Length == 0) {
					return false;
				}
			}
			return true;
		}

		#region Designer generated code

		protected override void Dispose(bool disposing) {
			if (disposing && (this.components != null)) {
				this.components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ParameterControl));
			this.tablePanel = new System.Windows.Forms.TableLayoutPanel();
			this.SuspendLayout();
			// 
			// tablePanel
			// 
			resources.ApplyResources(this.tablePanel, "tablePanel");
			this.tablePanel.Name = "tablePanel";
			// 
			// ParameterControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.tablePanel);
			this.Name = "ParameterControl";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}	 //end class ParameterControl

	/// <summary>
	/// Draws the prompt as a group box caption to split editors into sections; it carries no value.
	/// </summary>
	public class ParameterSeparator : ParameterControl {
		internal ParameterSeparator(Parameter info) : base(info) {
			GroupBox group = new GroupBox {
				Text = info.Prompt,
				Height = ParameterControl.MINIMAL_HEIGHT,
				BackColor = Color.Transparent,
				ForeColor = Color.Black
			};
			this.AddControl(group);
		}

		public override ParameterValue Data {
			set {/** ignore. */}
		}

		/// <summary>
		/// Always null, so this editor passes validation only when the definition sets AllowBlank.
		/// </summary>
		public override object Value {
			get { return null; }
		}
	}

	public class ParameterHeading : ParameterControl {
		internal ParameterHeading(Parameter info) : base(info) {
			this.AddLabel(info, true);
		}

		public override ParameterValue Data {
			set {/** ignore. */}
		}

		public override object Value {
			get { return null; }
		}
	}

	/// <summary>
	/// Shows the prompt as static text; AllowBlank is forced on so its null Value always validates.
	/// </summary>
	public class ParameterLabel : ParameterControl {
		internal ParameterLabel(Parameter info) : base(info) {
			Label label = new Label {
				Text = info.Prompt
			};
			this.AddControl(label);
			this.AllowBlank = true;
		}

		public override ParameterValue Data {
			set {/** ignore. */}
		}

		public override object Value {
			get { return null; }
		}
	}

	public class ParameterEdit : ParameterControl {

		protected TextBox tbx;

		internal ParameterEdit(Parameter info) : base(info) {

			this.AddLabel(info);
			this.tbx = new TextBox();
			this.AddControl(this.tbx);

			if (info.Postback) {
				// Validated fires after focus leaves the box and validation succeeds, so a
				// postback happens once per finished edit rather than per keystroke.
				this.tbx.Validated += this.DoParameterPostback;
			}
		}



		public override ParameterValue Data {
			set {
				// Convert.ToString turns a null raw value into an empty box.
				this.tbx.Text = Convert.ToString(value.Value);
			}
		}

		public override object Value {
			get {
				// Whitespace-only text reads as null; any other text is returned untrimmed, e.g. "
				// a " stays "  a ".
				return (this.tbx.Text.Trim() == string.Empty) ? null : this.tbx.Text;
			}
		}
	}	// end class ParameterEdit

	public class ParameterPasswordEdit : ParameterEdit {

		internal ParameterPasswordEdit(Parameter info) : base(info) {
			// Same editor with characters masked by the system password character.
			this.tbx.UseSystemPasswordChar = true;
		}
	}

	/// <summary>
	/// Free-text box paired with a button that opens LookupDialog; the dialog's data come from the
	/// ParameterLookup event through a LookupDataManager.
	/// </summary>
	public class ParameterLookupEdit : ParameterControl {

		protected TextBox tbx;

		private LookupDataManager m_lookupCache;

		private readonly bool m_isPeriod;

		/// <summary>
		/// The initializer is overwritten in the constructor by the definition's MultiSelection
		/// flag.
		/// </summary>
		private readonly bool m_multiSelection = true;

		internal ParameterLookupEdit(Parameter info) : base(info) {

			this.AddLabel(info);

			// Two columns: the text box takes the percent column and the fixed-width button sits
			// in the auto-size column on the right.
			TableLayoutPanel pnl = new TableLayoutPanel {
				ColumnCount = 2,
				RowCount = 1,
				AutoSize = true,
				AutoSizeMode = AutoSizeMode.GrowAndShrink
			};
			pnl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 99F));
			pnl.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			this.tbx = new TextBox {
				Anchor = AnchorStyles.Left | AnchorStyles.Right,
			};
			pnl.Controls.Add(this.tbx);

			Button but = new Button {
				UseVisualStyleBackColor = true,
				Anchor = AnchorStyles.Top | AnchorStyles.Right,
				Image = WelraTro.Framework.Resources.Img_view_16,
				Width = 24
			};
			but.Click += this.but_Click;
			pnl.Controls.Add(but);
			this.AddControl(pnl);
			this.m_multiSelection = info.MultiSelection;
			this.m_isPeriod = info.IsPeriod;

			if (info.Postback) {
				this.tbx.Validated += this.DoParameterPostback;
			}

			// The data manager gets its data through this delegate, which raises ParameterLookup
			// and returns whatever a handler put in Result.
			this.m_lookupCache = new LookupDataManager(context => {
				ParameterLookupEventArgs e = new ParameterLookupEventArgs(context);
				this.DoParameterLookup(this, e);
				return e.Result;
			});
		}

		private void but_Click(object sender, EventArgs e) {
			this.Cursor = Cursors.WaitCursor;
			// The cache key follows the control's Name and is set on every click, so a later
			// rename is picked up.
			this.m_lookupCache.CacheKey = this.Name;

			// The dialog starts from the text currently typed, and its own caching is switched
			// off.
			LookupDialog dlg = new LookupDialog(this.m_lookupCache, this.tbx.Text) {
				IsPeriod = this.m_isPeriod,
				EnableCaching = false,
				MultiSelection = this.m_multiSelection
			};
			// Only OK replaces the text with the dialog's expression; Cancel leaves the typed text
			// untouched.
			if (DialogResult.OK == dlg.ShowDialog()) {
				this.tbx.Text = dlg.Expression;
				this.tbx.Select();
			}
			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// When multiple selection is off, text that RqlHelper flags as an all-or-multiple
		/// expression is rejected even though it is non-blank.
		/// </summary>
		protected internal override bool ValidateParameter(IStringReplacer replacer) {
			bool valid = base.ValidateParameter(replacer);

			if (valid && !m_multiSelection && this.Value != null) {
				if (RqlHelper.CheckAllOrMultiple((string)this.Value)) {
					return false;
				}
			}

			return valid;
		}

		public override ParameterValue Data {
			set {
				this.tbx.Text = Convert.ToString(value.Value);
			}
		}

		public override object Value {
			get {
				return (this.tbx.Text.Trim() == string.Empty) ? null : this.tbx.Text;
			}
		}
	}	// end class ParameterLookupEdit


	/// <summary>
	/// Value is always a bool, so this editor never counts as blank.
	/// </summary>
	public class ParameterCheckBox : ParameterControl {
		private CheckBox chk;

		internal ParameterCheckBox(Parameter info) : base(info) {
			this.chk = new CheckBox {
				Text = info.Prompt,
				BackColor = Color.Transparent,
			};
			this.AddControl(this.chk);

			if (info.Postback) {
				this.chk.CheckedChanged += this.DoParameterPostback;
			}
		}



		public override ParameterValue Data {
			set {
				// Without a value the current check state is kept; the raw value must be a boxed
				// bool for the cast.
				if (value.HasValue) {
					this.chk.Checked = (bool)value.Value;
				}
			}
		}

		public override object Value {
			get { return this.chk.Checked; }
		}
	}

	public class ParameterRadio : ParameterControl {

		private readonly bool postback;

		private Panel panel = new Panel();
		/// <summary>
		/// Option values in the same order as the radio buttons in panel; Value relies on this
		/// index match.
		/// </summary>
		private List<object> m_values = new List<object>();
		internal ParameterRadio(Parameter info) : base(info) {

			this.AddLabel(info);
			this.postback = info.Postback;

			this.panel.BackColor = Color.Transparent;
			this.AddControl(this.panel);
		}



		/// <summary>
		/// Rebuilds the radio buttons from the lookup list and resizes both the panel and this
		/// control to fit them.
		/// </summary>
		public override ParameterValue Data {
			set {
				this.panel.SuspendLayout();
				this.panel.Controls.Clear();
				this.m_values.Clear();

				ParameterValueLookup lookupValue = value as ParameterValueLookup;
				int top = 0;
				if (lookupValue != null && lookupValue.LookupValues != null) {
					foreach (NameValueItem item in lookupValue.LookupValues) {
						RadioButton rad = new RadioButton {
							BackColor = Color.Transparent,
						};
						this.m_values.Add(item.Value);
						rad.Text = item.Name;
						// Compares string forms, so a raw value of 1 selects an item whose value
						// is "1".
						if (value.HasValue && this.m_values[this.m_values.Count - 1].ToString() == value.Value.ToString()) {
							rad.Checked = true;
						}
						this.panel.Controls.Add(rad);
						if (this.postback) {
							// The handler is attached only when postback is enabled, and it
							// filters out the uncheck half of each change.
							rad.CheckedChanged += this.rad_CheckedChanged;
						}

						// Stacks buttons vertically, e.g. three buttons 24 high sit at tops 0, 24
						// and 48, giving a panel height of 72 and a control height of 72 + 2 *
						// EXTRA_HEIGHT.
						rad.Top = top;
						rad.Width = this.panel.Width - (2 * rad.Left);
						rad.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
						top += rad.Height;
					}
				}
				this.panel.Height = top;
				this.panel.ResumeLayout();
				this.Height = this.panel.Height + (2 * ParameterControl.EXTRA_HEIGHT);
			}
		}

		/// <summary>
		/// Switching options raises CheckedChanged on both the old and the new button; only the
		/// newly checked one posts back, so one change gives one postback.
		/// </summary>
		private void rad_CheckedChanged(object sender, EventArgs e) {
			if (((RadioButton)sender).Checked) {
				this.DoParameterPostback(this, e);
			}
		}

		/// <summary>
		/// Returns the value at the checked button's index, or null when none is checked.
		/// </summary>
		public override object Value {
			get {
				int i = 0;
				foreach (RadioButton rad in this.panel.Controls) {
					if (rad.Checked) {
						return this.m_values[i];
					}
					i++;
				}
				return null;
			}
		}
	}

	public class ParameterList : ParameterControl {

		private ListBox lst = null;

		internal ParameterList(Parameter info) : base(info) {

			this.AddLabel(info);

			this.lst = new ListBox {
				IntegralHeight = true,
			};

			if (info.Size > 0) {
				// Sizes the list to info.Size rows, e.g. an ItemHeight of 13 with border 1 and
				// Size 5 gives (13 + 2) * 5 = 75.
				this.lst.Height = (lst.ItemHeight + (SystemInformation.BorderSize.Height * 2)) * info.Size;
			}
			this.AddControl(this.lst);

			if (info.Postback) {
				this.lst.SelectedIndexChanged += this.DoParameterPostback;
			}
		}



		public override ParameterValue Data {
			set {
				this.SetLookup(this.lst, value);
				if (value.HasValue) {
					this.lst.SelectedValue = value.Value;
				}
			}
		}

		public override object Value {
			get { return this.lst.SelectedValue; }
		}

	}

	/// <summary>
	/// Checked list with All, None and Invert links, whose header shows "prompt (checked / total)".
	/// </summary>
	public class ParameterMultiList : ParameterControl {
		CheckedListBox m_clb;

		/// <summary>
		/// Set during bulk checking so the per-item ItemCheck handler does not adjust the count;
		/// the total is recounted afterwards.
		/// </summary>
		bool m_suspendEvent = false;

		private readonly string m_prompt;

		internal ParameterMultiList(Parameter info) : base(info) {

			this.AddLabel(info);
			m_prompt = info.Prompt;

			m_clb = new CheckedListBox() {
				CheckOnClick = true,
				IntegralHeight = false,
			};

			// ItemCheck fires before the state changes, so CheckedItems does not yet include this
			// item and the count is adjusted by +1 or -1.
			this.m_clb.ItemCheck += delegate(object sender, ItemCheckEventArgs e) {
				if (!m_suspendEvent) {
					this.UpdateCount(e.NewValue == CheckState.Checked ? 1 : -1);
				}
			};

			if (info.Size > 0) {
				// Rows plus non-client border, e.g. an ItemHeight of 15, Size 4 and a 4 pixel
				// border give 16 * 4 + 4 = 68.
				this.m_clb.Height = (m_clb.ItemHeight + 1) * info.Size + (m_clb.Height - m_clb.ClientSize.Height);
			}
			this.AddControl(this.m_clb);

			TableLayoutPanel pnl = new TableLayoutPanel {
				ColumnCount = 3,
				RowCount = 1,
				AutoSize = true,
				AutoSizeMode = AutoSizeMode.GrowAndShrink,
			};
			pnl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 90F));
			pnl.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			pnl.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));

			// Each link carries a per-index check action that ll_LinkClicked applies to every
			// item.
			LinkLabel lbl = this.CreateLink("All", i => {
				this.m_clb.SetItemChecked(i, true);
			});
			pnl.Controls.Add(lbl);

			lbl = this.CreateLink("None", i => {
				this.m_clb.SetItemChecked(i, false);
			});
			pnl.Controls.Add(lbl);

			lbl = this.CreateLink("Invert", i => {
				this.m_clb.SetItemChecked(i, !this.m_clb.GetItemChecked(i));
			});
			pnl.Controls.Add(lbl);

			this.AddControl(pnl);

			if (info.Postback) {
				this.m_clb.SelectedValueChanged += this.DoParameterPostback;
			}

			// Shows "prompt (0 / 0)" until Data binds items.
			this.UpdateCount(0);
		}

		private LinkLabel CreateLink(string text, Action<int> checkAction) {
			var lbl = new LinkLabel() {
				AutoSize = true,
				Anchor = AnchorStyles.Top | AnchorStyles.Right,
				LinkColor = SystemColors.Highlight,
				VisitedLinkColor = SystemColors.Highlight,
				Text = text,
				TextAlign = ContentAlignment.TopRight
			};
			lbl.LinkClicked += this.ll_LinkClicked;
			lbl.Tag = checkAction;
			return lbl;
		}

		/// <summary>
		/// Applies the link's action to all items with counting suspended, then recounts once. It
		/// posts back whether or not info.Postback was set.
		/// </summary>
		void ll_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			Action<int> action = (Action<int>)((LinkLabel)sender).Tag;
			this.m_suspendEvent = true;
			for (int i = 0; i < this.m_clb.Items.Count; i++) {
				action(i);
			}
			this.m_suspendEvent = false;
			this.UpdateCount(0);
			this.DoParameterPostback(this, e);
		}

		private void UpdateCount(int adjust) {
			// Rewrites the header label's text, e.g. prompt "Regions" with 2 of 5 checked and one
			// more being checked gives "Regions (3 / 5)".
			this.tablePanel.Controls[0].Text = this.m_prompt + string.Format(" ({0} / {1})", this.m_clb.CheckedItems.Count + adjust, this.m_clb.Items.Count);
		}

		private void CheckItems(object items) {
			if (items == null) {
				return;
			}

			if (items is string) {
				// Splits on commas without trimming, so "a, b" matches "a" and " b".
				string[] arr = ((string)items).Split(',');
				object[] arr2 = arr;
				// Static type object[] makes this call pick the array overload instead of
				// recursing into this one.
				CheckItems(arr2);
			} else if (items is Array) {
				var arrItems = ((Array)items).Cast<object>().ToArray();
				CheckItems(arrItems);
			} else {
				CheckItems(new[] { items });
			}
		}

		/// <summary>
		/// Matches items by string form and only ever sets checks; it never unchecks an item.
		/// </summary>
		private void CheckItems(object[] items) {
			this.m_suspendEvent = true;
			HashSet<string> selected = new HashSet<string>(items.Select(i => {
				return Convert.ToString(i);
			}));
			for (int i = 0; i < m_clb.Items.Count; i++) {
				object item = m_clb.Items[i];
				// Bound items are compared by their Value, unbound items by themselves.
				if (item is NameValueItem) {
					item = ((NameValueItem)item).Value;
				}
				if (selected.Contains(Convert.ToString(item))) {
					m_clb.SetItemChecked(i, true);
				}
			}
			this.m_suspendEvent = false;
		}

		public override ParameterValue Data {
			set {
				this.SetLookup(this.m_clb, value);
				if (value.HasValue) {
					this.CheckItems(value.Value);
				}
				this.UpdateCount(0);
			}
		}

		public override object Value {
			get {
				List<object> selectedItems = new List<object>();
				foreach (object item in this.m_clb.CheckedItems) {
					if (item is NameValueItem) {
						selectedItems.Add(((NameValueItem)item).Value);
					} else {
						selectedItems.Add(item);
					}
				}

				// An empty array when nothing is checked, which fails validation unless AllowBlank
				// is set.
				return selectedItems.ToArray();
			}
		}
	}

	public class ParameterCombo : ParameterControl {

		protected ComboBox cmb = null;

		internal ParameterCombo(Parameter info) : base(info) {

			this.AddLabel(info);
			this.cmb = new ComboBox();
			this.AddControl(this.cmb);

			if (info.Postback) {
				this.cmb.SelectedIndexChanged += this.DoParameterPostback;
			}
		}



		public override ParameterValue Data {
			set {
				this.SetLookup(this.cmb, value);
				if (value.HasValue) {
					this.cmb.SelectedValue = value.Value;
					// The editable combo falls back to free text when the raw value matches no
					// list item.
					if (this.cmb.SelectedValue == null) {
						this.cmb.Text = Convert.ToString(value.Value);
					}
				}
			}
		}

		public override object Value {
			get {
				// Prefers the bound SelectedValue; otherwise it returns the typed text, or null
				// when that text is whitespace only.
				return (this.cmb.SelectedValue == null) ? (this.cmb.Text.Trim() == string.Empty ? null : this.cmb.Text) : this.cmb.SelectedValue;
			}
		}

	}	// end class ParameterCombo

	/// <summary>
	/// List-only variant: free text is impossible, so an unmatched value is retried as its string
	/// form instead of being written as text.
	/// </summary>
	public class ParameterDropDown : ParameterCombo {

		internal ParameterDropDown(Parameter info) : base(info) {

			this.cmb.DropDownStyle = ComboBoxStyle.DropDownList;
		}

		public override ParameterValue Data {
			set {
				this.SetLookup(this.cmb, value);
				if (value.HasValue) {
					this.cmb.SelectedValue = value.Value;
					// if the value is missing no selection (selected value was null) will result. Instead default to the internal value
					if (this.cmb.SelectedValue == null) {
						this.cmb.SelectedValue = Convert.ToString(value.Value); // match against the list value (i.e string); value.Value is raw value
					}
				}
			}
		}
	}	// end class ParameterDropDown

	public class ParameterSlider : ParameterControl {
		private TrackBar trb;
		private ToolTip ttp;

		internal ParameterSlider(Parameter info) : base(info) {

			this.AddLabel(info);
			this.trb = new TrackBar();
			this.AddControl(this.trb);

			this.ttp = new ToolTip { IsBalloon = true };

			// The tooltip shows the current position and is refreshed on each change.
			this.trb.ValueChanged += this.trb_ValueChanged;
			this.ttp.SetToolTip(this.trb, this.trb.Value.ToString());

			if (info.Postback) {
				this.trb.ValueChanged += this.DoParameterPostback;
			}
		}

		private void trb_ValueChanged(object sender, EventArgs e) {
			this.ttp.SetToolTip(this.trb, this.trb.Value.ToString());
		}

		public override ParameterValue Data {
			set {
				ParameterValueLookup lookupValue = value as ParameterValueLookup;
				if (lookupValue != null) {
					// The first lookup item sets the minimum and the second sets the maximum, e.g.
					// values 1 and 10 give a range of 1 to 10.
					NameValueItem[] range = lookupValue.LookupValues;
					if (range.Length > 0) {
						this.trb.Minimum = Convert.ToInt32(range[0].Value);
					}
					if (range.Length > 1) {
						this.trb.Maximum = Convert.ToInt32(range[1].Value);
					}
				}

				if (value.HasValue) {
					// Needs a boxed int; TrackBar rejects values outside Minimum and Maximum with
					// ArgumentOutOfRangeException.
					this.trb.Value = (int)value.Value;
				}
			}
		}

		public override object Value {
			get { return this.trb.Value; }
		}
	}

	public class ParameterUpDown : ParameterControl {
		NumericUpDown upd = null;

		internal ParameterUpDown(Parameter info) : base(info) {

			// The wrapping panel takes AddControl's stretching anchor, so the half-width spinner
			// keeps its own width.
			var pnl = new Panel();
			this.upd = new NumericUpDown();
			this.upd.Width /= 2;
			pnl.Controls.Add(this.upd);
			pnl.Height = this.upd.Height;
			// The label is still added before the panel, keeping it first in the table for
			// collapsing and the Load setup.
			this.AddLabel(info);
			this.AddControl(pnl);

			if (info.Postback) {
				this.upd.ValueChanged += this.DoParameterPostback;
			}
		}



		public override ParameterValue Data {
			set {
				ParameterValueLookup lookupValue = value as ParameterValueLookup;
				if (lookupValue != null) {
					NameValueItem[] range = lookupValue.LookupValues;
					if (range.Length > 0) {
						this.upd.Minimum = Convert.ToInt32(range[0].Value);
					}
					if (range.Length > 1) {
						this.upd.Maximum = Convert.ToInt32(range[1].Value);
					}
				}

				if (value.HasValue) {
					// Needs a boxed int, which widens to the control's decimal; Value therefore
					// returns a decimal.
					this.upd.Value = (int)value.Value;
				}
			}
		}

		public override object Value {
			get { return this.upd.Value; }
		}
	}  //end class ParameterUpDown

	/// <summary>
	/// Base for editors that show level-tagged lookup items as a tree in a caller-supplied
	/// TreeView.
	/// </summary>
	public abstract class ParameterTreeBase : ParameterControl {
		protected TreeView m_treeView;

		protected ParameterTreeBase(Parameter info, TreeView treeView) : base(info) {

			this.AddLabel(info);
			this.m_treeView = treeView;
			UIHelper.Vista.SetVistaTheme(treeView);
			if (info.Size > 0) {
				// Sizes the tree to info.Size rows; without a size it doubles the default height.
				this.m_treeView.Height = (this.m_treeView.ItemHeight + (SystemInformation.BorderSize.Height*2)) * info.Size;

			} else {
				this.m_treeView.Height = this.m_treeView.Height * 2;
			}
			this.AddControl(this.m_treeView);

			if (info.Postback) {
				this.m_treeView.Validated += this.DoParameterPostback;
			}
		}



		/// <summary>
		/// Keeps the source item in Tag so selections can be mapped back to values.
		/// </summary>
		private class TreeNodeEx : TreeNode {
			internal TreeNodeEx(NameValueLevelItem levelItem) : base(levelItem.Name) {
				this.Tag = levelItem;
			}
		}

		/// <summary>
		/// Items must come in pre-order with Level as depth. Each node stays on the stack until a
		/// later item at the same or a shallower level pops it into its parent. For levels 0, 1, 1,
		/// 0 (A, B, C, D) this gives A with children B and C, then D at the root.
		/// </summary>
		protected void AddNodes(NameValueItem[] values) {
			Stack<TreeNodeEx> stack = new Stack<TreeNodeEx>();

			foreach (NameValueLevelItem item in values) {
				TreeNodeEx node = new TreeNodeEx(item);
				this.PopNodes(stack, item.Level);
				stack.Push(node);
			}

			// Flushes the remaining open nodes down to the root.
			this.PopNodes(stack, 0);
		}

		/// <summary>
		/// Pops until the stack depth equals level; each popped node joins the node below it, or
		/// the tree root when the stack is empty, which keeps siblings in input order.
		/// </summary>
		private void PopNodes(Stack<TreeNodeEx> stack, int level) {
			while (level < stack.Count) {
				TreeNodeEx node = stack.Pop();
				if (stack.Count > 0) {
					stack.Peek().Nodes.Add(node);
				} else {
					this.m_treeView.Nodes.Add(node);
				}
			}
		}
	}

}	// end namespace WelraTro.Controls.Report
