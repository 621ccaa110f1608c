// Stand-in for Infragistics.Win.UltraWinEditors (not available here): a text editor with editor buttons on a plain TextBox.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Shared;

namespace Infragistics.Win.UltraWinEditors
{
    public class EditorButton : KeyedSubObjectBase
    {
        Appearance m_appearance;
        internal event EventHandler Changed;

        public Appearance Appearance
        {
            get { return m_appearance ?? (Appearance = new Appearance()); }
            set
            {
                if (m_appearance != null) m_appearance.Changed -= AppearanceChanged;
                m_appearance = value ?? new Appearance();
                m_appearance.Changed += AppearanceChanged;
                AppearanceChanged(this, EventArgs.Empty);
            }
        }

        void AppearanceChanged(object sender, EventArgs e)
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class EditorButtonEventArgs : EventArgs
    {
        public EditorButtonEventArgs(EditorButton button, object context)
        {
            Button = button;
            Context = context;
        }

        public EditorButton Button { get; }
        public object Context { get; }
    }

    public delegate void EditorButtonEventHandler(object sender, EditorButtonEventArgs e);

    public class EditorButtonsCollection : KeyedSubObjectsCollectionBase<EditorButton>
    {
        readonly UltraTextEditor m_owner;

        internal EditorButtonsCollection(UltraTextEditor owner)
        {
            m_owner = owner;
        }

        protected override void OnAdded(EditorButton item)
        {
            m_owner.AddButton(item);
        }

        protected override void OnRemoved(EditorButton item)
        {
            m_owner.RemoveButton(item);
        }
    }

    /// <summary>A one-line text box with its editor buttons docked on the right.</summary>
    public class UltraTextEditor : UserControl, ISupportInitialize
    {
        readonly TextBox m_textBox;

        public UltraTextEditor()
        {
            m_textBox = new TextBox { Dock = DockStyle.Fill, BorderStyle = System.Windows.Forms.BorderStyle.None };
            m_textBox.TextChanged += (s, e) =>
            {
                OnTextChanged(EventArgs.Empty);
                OnValueChanged(EventArgs.Empty);
            };
            m_textBox.KeyPress += (s, e) => OnKeyPress(e);
            m_textBox.KeyDown += (s, e) => OnKeyDown(e);
            BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            BackColor = SystemColors.Window;
            Controls.Add(m_textBox);
            ButtonsRight = new EditorButtonsCollection(this);
            Size = new Size(100, 21);
        }

        public event EditorButtonEventHandler EditorButtonClick;
        public event EventHandler ValueChanged;

        public EditorButtonsCollection ButtonsRight { get; }

        [Browsable(true)]
        [Bindable(true)]
        public override string Text
        {
            get { return m_textBox.Text; }
            set { m_textBox.Text = value; }
        }

        public object Value
        {
            get { return m_textBox.Text; }
            set { m_textBox.Text = value?.ToString() ?? ""; }
        }

        public bool ReadOnly { get { return m_textBox.ReadOnly; } set { m_textBox.ReadOnly = value; } }

        protected virtual void OnValueChanged(EventArgs e)
        {
            ValueChanged?.Invoke(this, e);
        }

        protected virtual void OnEditorButtonClick(EditorButtonEventArgs e)
        {
            EditorButtonClick?.Invoke(this, e);
        }

        internal void AddButton(EditorButton item)
        {
            var button = new Button { Dock = DockStyle.Right, Width = 22, FlatStyle = FlatStyle.Flat, Tag = item, TabStop = false };
            button.FlatAppearance.BorderSize = 0;
            button.Click += (s, e) => OnEditorButtonClick(new EditorButtonEventArgs(item, null));
            EventHandler update = (s, e) =>
            {
                button.Image = item.Appearance.GetImage();
                button.ImageAlign = Appearance.Align(item.Appearance.ImageHAlign, item.Appearance.ImageVAlign, ContentAlignment.MiddleCenter);
                button.Text = button.Image == null ? "..." : "";
            };
            item.Changed += update;
            update(item, EventArgs.Empty);
            Controls.Add(button);
            m_textBox.BringToFront();
        }

        internal void RemoveButton(EditorButton item)
        {
            foreach (Control control in Controls)
                if (control.Tag == item)
                {
                    Controls.Remove(control);
                    control.Dispose();
                    return;
                }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            m_textBox.Focus();
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }
}
