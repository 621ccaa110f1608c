/*
 * Shows a column of ListButton items inside a FlowLayoutPanel and keeps at most one of them
 * selected. The nested ListBarButtons collection is the public way to add and remove buttons: each
 * change updates both the panel's Controls and the list in the same order, so one index is valid
 * for both. The collection listens to each button's SelectedChanged event and passes selections to
 * SelectButton, which deselects the previous button, stores the new index and raises
 * SelectedIndexChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Drawing.Text;

namespace WelraTro.Controls
{
    public class ListBar : UserControl
    {
        public event EventHandler SelectedIndexChanged;

        /// <summary>
        /// -1 means nothing is selected; any other value indexes both m_buttons and the panel's
        /// controls.
        /// </summary>
        private int m_selectedIndex = -1;
        private ListBarButtons m_buttons;
        public ListBar()
        {
            InitializeComponent();
            // Created after InitializeComponent because adding a button reads m_flowPanel's size.
            m_buttons = new ListBarButtons(this);
        }

        public ListBarButtons Buttons
        {
            get { return m_buttons; }
        }
        public ListButton SelectedButton
        {
            get
            {
                if (m_selectedIndex > -1)
                    return m_buttons[m_selectedIndex];
                else
                    return null;
            }
        }
        public int SelectedIndex
        {
            get { return m_selectedIndex; }
            // A negative value clears the selection; a value past the end throws from the list
            // indexer.
            set { SelectButton(value > -1 ? m_buttons[value] : null); }
        }


        private void AddButton(ListButton button)
        {
            m_flowPanel.Controls.Add(button);
        }
        private void RemoveButton(ListButton button)
        {
            m_flowPanel.Controls.Remove(button);
        }
        private void ClearButtons()
        {
            m_flowPanel.Controls.Clear();
            m_selectedIndex = -1;
        }

        /// <summary>
        /// Stores the new index before marking the button selected. Setting Selected raises
        /// SelectedChanged, which calls back into this method; the index already matches by then,
        /// so the nested call does nothing. The old button's Selected = false also raises the
        /// event, but the handler acts only on true, so it does not re-enter.
        /// </summary>
        private void SelectButton(ListButton button)
        {
            int index = button != null ?
                this.m_flowPanel.Controls.IndexOf(button) : -1;
            if (index != m_selectedIndex)
            {
                if (m_selectedIndex != -1)
                {
                    this.m_buttons[m_selectedIndex].Selected = false;
                }
                this.m_selectedIndex = index;
                // When the call came from the button's own SelectedChanged event, the button is
                // already selected and is left alone.
                if (button != null && !button.Selected)
                    button.Selected = true;
                OnSelectedIndexChanged();
            }
        }
        private void OnSelectedIndexChanged()
        {
            if (SelectedIndexChanged != null)
                SelectedIndexChanged(this, EventArgs.Empty);
        }

        #region Inner Classes
        /// <summary>
        /// Add, Remove, RemoveAt and Clear hide the List&lt;ListButton&gt; members with new, so
        /// they keep the panel and the selection in step only when called through a ListBarButtons
        /// reference.
        /// </summary>
        public class ListBarButtons : List<ListButton>
        {
            private ListBar m_bar;
            internal ListBarButtons(ListBar bar)
            {
                this.m_bar = bar;
            }
            public ListButton Add(string buttonText)
            {
                ListButton button = new ListButton();
                button.Text = buttonText;
                Add(button);
                return button;
            }
            public new void Add(ListButton button)
            {
                button.SelectedChanged += new EventHandler(button_SelectedChanged);
                
                // The button fills the panel's inner width; its height is 1.8 times its preferred
                // height, so a preferred height of 15 gives 27.
                button.Width = this.m_bar.m_flowPanel.ClientSize.Width - this.m_bar.m_flowPanel.Padding.Horizontal;
                button.Height = (int)(button.PreferredSize.Height * 1.8);

                m_bar.AddButton(button);
                // Added to the panel and then to the list in the same order, so their indexes stay
                // aligned.
                base.Add(button);

                // A button that was already selected takes over the bar's selection.
                if (button.Selected)
                    this.m_bar.SelectButton(button);
            }
            public new void RemoveAt(int index)
            {
                ListButton button = this[index];
                Remove(button);
            }
            public new bool Remove(ListButton button)
            {
                // Unsubscribed first, so deselecting the button below does not report back through
                // the handler.
                button.SelectedChanged -= new EventHandler(button_SelectedChanged);
                int index = IndexOf(button);
                // Removing the selected button clears the selection and raises
                // SelectedIndexChanged. Removing an earlier button shifts the stored index down:
                // with index 3 selected, removing index 1 leaves the same button selected at index
                // 2.
                if (index != -1 && index == m_bar.m_selectedIndex)
                    m_bar.SelectButton(null);
                else if (index != -1 && index < m_bar.m_selectedIndex)
                    m_bar.m_selectedIndex--;

                m_bar.RemoveButton(button);
                return base.Remove(button);
            }
            public new void Clear()
            {
                // Resets the index to -1 directly, so SelectedIndexChanged is not raised.
                m_bar.ClearButtons();
                base.Clear();
            }
            private void button_SelectedChanged(object sender, EventArgs e)
            {
                ListButton button = (ListButton)sender;

                if (button.Selected)
                    this.m_bar.SelectButton(button);
            }
        }
        #endregion

        #region Designer Generated Code
        private System.ComponentModel.IContainer components;
        private FlowLayoutPanel m_flowPanel;

        protected override void Dispose(bool disposing)
        {
            if ( disposing && (components != null) ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ListBar));
            this.m_flowPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.SuspendLayout();
            // 
            // m_flowPanel
            // 
            resources.ApplyResources(this.m_flowPanel, "m_flowPanel");
            this.m_flowPanel.BackColor = System.Drawing.SystemColors.Window;
            this.m_flowPanel.Name = "m_flowPanel";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlDark;
            this.Controls.Add(this.m_flowPanel);
            this.Name = "ListBar";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
