using System.ComponentModel;
using System.Windows.Forms;

namespace WelraTro.Toolkit.Forms
{
    /// <summary>
    /// Dialog for inputing texts and numbers.
    /// </summary>
    public class InputDialog : Form
    {
        #region Members

        private IContainer components;
        private Button m_ok;
        private Button m_cancel;
        private Label m_caption;
        private TextBox m_input;

        #endregion Members

        #region Constructors

        /// <summary>
        /// Dialog for inputing texts and numbers.
        /// </summary>
        public InputDialog()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Constructors (Constructors with string parameter)

        /// <summary>
        /// Dialog for inputing texts and numbers.
        /// </summary>
        /// 
        /// <param name="title">
        /// The text in the Text property of the form
        /// </param>
        ///
        /// <param name="defaultValue">
        /// The default value of the buttonbox
        /// </param>
        public InputDialog(string title, string caption, string defaultValue)
            : this(title, caption, defaultValue, false)
        {
        }

        /// <summary>
        /// Dialog for inputing texts and numbers.
        /// </summary>
        /// 
        /// <param name="title">
        /// The text in the Text property of the form
        /// </param>
        ///
        /// <param name="defaultValue">
        /// The default value of the buttonbox
        /// </param>
        ///
        /// <param name="multiLine">
        /// Indicate a multiline dialog or not
        /// </param>
        public InputDialog(string title, string caption, string defaultValue, bool multiLine, bool isPassword = false)
        {
            // Initialize components
            InitializeComponent();

            // A multiline text box does not mask its text, so password mode only takes effect when
            // multiLine is false.
            m_input.UseSystemPasswordChar = isPassword;

            Text = title;
            // Text, caption and value must be assigned after InitializeComponent, because it
            // creates the controls these properties write to.
            Caption = caption;
            // A null default leaves the box empty, since TextBox turns a null Text into an empty
            // string.
            Value = defaultValue;
            MultiLine = multiLine;
        }

        #endregion Constructors (Constructors with string parameter)

        #region Show* methods

        /// <summary>
        /// Show a dialog with the specified text, title, and setting initial multiline and default value
        /// flag.
        /// </summary>
        /// 
        /// <param name="title">
        /// The Text property of the form
        /// </param>
        ///
        /// <param name="caption">
        /// The caption of the buttonbox
        /// </param>
        public static string Show(string title, string caption, bool isPassword = false)
        {
            // No default value is given, so the box starts empty.
            return Show(null, title, caption, null, false, isPassword);
        }

        /// <summary>
        /// Show a dialog with the specified text, title, and setting initial multiline and default value
        /// flag.
        /// </summary>
        ///
        /// <param name="owner">
        /// Owner form.
        /// </param>
        /// 
        /// <param name="title">
        /// The Text property of the form
        /// </param>
        ///
        /// <param name="caption">
        /// The caption of the buttonbox
        /// </param>
        public static string Show(IWin32Window owner, string title, string caption)
        {
            return Show(owner, title, caption, null, false, false);
        }

        /// <summary>
        /// Show a dialog with the specified text, title, and setting initial multiline and default value
        /// flag.
        /// </summary>
        /// 
        /// <param name="title">
        /// The Text property of the form
        /// </param>
        ///
        /// <param name="caption">
        /// The caption of the buttonbox
        /// </param>
        ///
        /// <param name="defaultValue">
        /// The default value of the buttonbox
        /// </param>
        public static string Show(string title, string caption, string defaultValue)
        {
            return Show(null, title, caption, defaultValue, false, false);
        }

        /// <summary>
        /// Show a dialog with the specified text, title, and setting initial multiline and default value
        /// flag.
        /// </summary>
        ///
        /// <param name="owner">
        /// Owner form.
        /// </param>
        /// 
        /// <param name="title">
        /// The Text property of the form
        /// </param>
        ///
        /// <param name="caption">
        /// The caption of the buttonbox
        /// </param>
        ///
        /// <param name="defaultValue">
        /// The default value of the buttonbox
        /// </param>
        ///
        /// <param name="multiLine">
        /// Indicate a multiline dialog or not
        /// </param>
        public static string Show(IWin32Window owner, string title, string caption, string defaultValue, bool multiLine, bool isPassword = false)
        {
            var input = new InputDialog(title, caption, defaultValue, multiLine, isPassword);
            // Null means the dialog was cancelled or closed. An empty string means OK was pressed
            // on an empty box, so callers can tell the two apart.
            return DialogResult.OK == input.ShowDialog(owner) ? input.Value : null;
        }

        #endregion Show* methods

        #region Properties

        /// <summary>
        /// Gets or sets the title bar text of the window.
        /// </summary>
        ///
        /// <remarks>
        /// When the InputDialog is displayed, the title property is set to this value.
        /// </remarks>
        public sealed override string Text
        {
            // Sealing stops subclasses from overriding this, so the assignment in the constructor
            // always runs this setter.
            get { return base.Text; }
            set { base.Text = value; }
        }

        /// <summary>
        /// Gets/sets the caption of the dialog.
        /// </summary>
        public string Caption
        {
            get { return m_caption.Text; }
            set { m_caption.Text = value; }
        }

        /// <summary>
        /// Gets/sets the default value of the dialog.
        /// </summary>
        public string Value
        {
            // Reads the live box, so after the dialog closes this holds what the user typed, not
            // the default passed in.
            get { return m_input.Text; }
            set { m_input.Text = value; }
        }

        /// <summary>
        /// Gets/sets whether the input text box allows multiple lines.
        /// </summary>
        [DefaultValue(false)]
        public bool MultiLine
        {
            // Forwards to the text box. Switching to multiline turns off the password masking set
            // in the constructor.
            get { return m_input.Multiline; }
            set { m_input.Multiline = value; }
        }

        #endregion Properties

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if disposing managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(InputDialog));
            this.m_ok = new System.Windows.Forms.Button();
            this.m_cancel = new System.Windows.Forms.Button();
            this.m_caption = new System.Windows.Forms.Label();
            this.m_input = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // m_ok
            // 
            resources.ApplyResources(this.m_ok, "m_ok");
            this.m_ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_ok.Name = "m_ok";
            this.m_ok.UseVisualStyleBackColor = true;
            // 
            // m_cancel
            // 
            resources.ApplyResources(this.m_cancel, "m_cancel");
            this.m_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancel.Name = "m_cancel";
            this.m_cancel.UseVisualStyleBackColor = true;
            // 
            // m_caption
            // 
            resources.ApplyResources(this.m_caption, "m_caption");
            this.m_caption.Name = "m_caption";
            // 
            // m_input
            // 
            resources.ApplyResources(this.m_input, "m_input");
            this.m_input.Name = "m_input";
            // 
            // InputDialog
            // 
            this.AcceptButton = this.m_ok;
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.SystemColors.Window;
            this.CancelButton = this.m_cancel;
            this.Controls.Add(this.m_input);
            this.Controls.Add(this.m_caption);
            this.Controls.Add(this.m_cancel);
            this.Controls.Add(this.m_ok);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InputDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
