using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace WelraTro.Toolkit.Forms
{
    /// <summary>
    /// Simple modal dialog for displaying information.
    /// </summary>
    public class InfoBox : Form
    {
        #region Members

        private IContainer components;
        private SmoothPictureBox m_icon;
        private Label m_text;
        private TextBox m_detailText;
        private TableLayoutPanel m_commandPanel;
        private LinkLabel m_copy;
        private Button m_ok;
        private Button m_details;
        private LinkLabel m_send;
        private Label m_version;

        #endregion Members

        #region Constructors

        /// <summary>
        /// Hides the constructor.
        /// </summary>
        private InfoBox()
        {
            InitializeComponent();

            // Starts unanchored so the first collapse in ShowDetails shrinks the form around the
            // detail box without resizing the box itself. The box height is measured again on the
            // next toggle, so it must not change with the form.
            m_detailText.Anchor = AnchorStyles.None;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Fills the dialog, logs the message by icon kind and shows it modally. Each call gets a
        /// fresh form from the static Show, so hidden links and the collapsed state never carry
        /// over from one message to the next.
        /// </summary>
        private DialogResult ShowDialog(IWin32Window owner, string text, string details, string title, MessageBoxIcon icon, bool showDetails)
        {
            m_text.Text = text;
            m_detailText.Text = details;
            // Clears any selection left by setting Text, so the details do not open highlighted.
            m_detailText.Select(0, 0);
            m_version.Text = VersionInfo;
            Text = title;

            Icon displayIcon = null;

            // Hand and Stop share Error's value, Exclamation shares Warning's, and Asterisk shares
            // Information's, so they take the same branches. Question and None are not logged, get
            // no icon and keep both links.
            switch (icon)
            {
                case MessageBoxIcon.Error:
                    // Text and details are concatenated here, while the other branches pass them
                    // as format arguments.
                    Logger.Global.LogError("Error message: " + text + "\nDetails:\n" + details);
                    displayIcon = SystemIcons.Error;
                    break;
                case MessageBoxIcon.Warning:
                    Logger.Global.LogWarning("Warning message: {0}\nDetails:\n{1}", text, details);
                    displayIcon = SystemIcons.Exclamation;
                    break;
                case MessageBoxIcon.Information:
                    Logger.Global.LogVerbose("Info message: {0}\nDetails:\n{1}", text, details);
                    displayIcon = SystemIcons.Information;
                    // Plain information gets no copy or e-mail links. Only errors and warnings
                    // offer them.
                    m_copy.Visible = m_send.Visible = false;
                    break;
            }

            if (displayIcon != null) {
                // ToBitmap creates a new bitmap from the system icon on every call.
                m_icon.Image = displayIcon.ToBitmap();
            }

            // Only collapsing is applied here, so the form as built counts as the expanded state.
            // Calling ShowDetails(true) at this point would add the detail height a second time.
            if (!showDetails) {
                ShowDetails(false);
            }

            // With a null owner, Windows Forms uses the currently active window as owner.
            return ShowDialog(owner);

        }

        /// <summary>
        /// Grows or shrinks the form by the detail area and swaps the arrow in the button caption.
        /// Calls must alternate between show and hide, or the height drifts by one step each time.
        /// </summary>
        private void ShowDetails(bool show)
        {
            SuspendLayout();

            m_detailText.Visible = show;

            if (show)
            {
                // Replace does nothing if the caption has no arrow, so the button text only
                // changes when the resources include ">>" or "<<".
                m_details.Text = m_details.Text.Replace(">>", "<<");
                // The height changes while the box is still anchored only top-left, and the full
                // anchoring is applied after. For example, a 120 px detail box and a 15 px version
                // label give 120 + 15 - 2 = 133 px. Hiding subtracts the same sum, so a show and
                // hide pair returns to the starting height.
                Height += m_detailText.Height + m_version.Height - 2;
                m_detailText.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            }
            else
            {
                m_details.Text = m_details.Text.Replace("<<", ">>");
                Height -= m_detailText.Height + m_version.Height - 2;
                // Anchored top-left only, so the collapsed box keeps its size while hidden, and
                // the next expand adds back the same amount.
                m_detailText.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            }

            ResumeLayout();
        }

        #endregion Methods

        #region Methods (Show* static methods)

        /// <summary>
        /// Displays the information based on value of the exception.
        /// </summary>
        /// 
        /// <param name="ex">
        /// The exception.
        /// </param>
        public static DialogResult Show(Exception ex)
        {
            // ex must not be null. Its Message becomes the main text and ToString() becomes the
            // details, which includes the type and stack trace.
            return Show(null as IWin32Window, ex.Message, ex);
        }

        /// <summary>
        /// Displays the information based on value of the exception.
        /// </summary>
        /// 
        /// <param name="owner">
        /// Any object that implements <see cref="System.Windows.Forms.IWin32Window" />that represents
        /// the top-level window that will own this dialog.
        /// </param>
        /// 
        /// <param name="ex">
        /// The exception.
        /// </param>
        public static DialogResult Show(IWin32Window owner, Exception ex)
        {
            return Show(owner, ex.Message, ex);
        }

        /// <summary>
        /// Displays the information based on value of the exception.
        /// </summary>
        /// 
        /// <param name="text">
        /// The main displayed text of the message.
        /// </param>
        /// 
        /// <param name="ex">
        /// The exception.
        /// </param>
        public static DialogResult Show(string text, Exception ex)
        {
            return Show(null as IWin32Window, text, ex);
        }

        /// <summary>
        /// Displays the information based on value of the exception.
        /// </summary>
        /// 
        /// <param name="owner">
        /// Any object that implements <see cref="System.Windows.Forms.IWin32Window" />that represents
        /// the top-level window that will own this dialog.
        /// </param>
        /// 
        /// <param name="text">
        /// The main displayed text of the message.
        /// </param>
        /// 
        /// <param name="ex">
        /// The exception.
        /// </param>
        public static DialogResult Show(IWin32Window owner, string text, Exception ex)
        {
            // Every exception overload ends here with an Error icon, so the message is logged as
            // an error.
            return Show(owner, text, ex.ToString(), null, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Displays the information based on value of the exception.
        /// </summary>
        /// 
        /// <remarks>
        /// <para>
        /// This class provides a standard message box that may contain standard
        /// graphical elements. The contents of the
        /// message box include Text.
        /// </para>
        /// </remarks>
        /// 
        /// <param name="text">
        /// The main displayed text of the message.
        /// </param>
        public static DialogResult Show(string text)
        {
            return Show(null as IWin32Window, text, null, null, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Displays the information based on value of the exception.
        /// </summary>
        /// 
        /// <remarks>
        /// <para>
        /// This class provides a standard message box that may contain standard
        /// graphical elements. The contents of the
        /// message box include Text.
        /// </para>
        /// </remarks>
        /// 
        /// <param name="text">
        /// The main displayed text of the message.
        /// </param>
        ///
        /// <param name="details">
        /// The text of the details of the message.
        /// </param>
        public static DialogResult Show(string text, string details)
        {
            return Show(null as IWin32Window, text, details, null, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Displays the message.
        /// </summary>
        /// 
        /// <remarks>
        /// <para>
        /// This class provides a standard message box that may contain standard
        /// graphical elements. The contents of the
        /// message box include Text.
        /// </para>
        /// </remarks>
        /// 
        /// <param name="text">
        /// The main displayed text of the message.
        /// </param>
        ///
        /// <param name="details">
        /// The text of the details of the message.
        /// </param>
        ///
        /// <param name="icon">
        /// One of the <see cref="System.Windows.Forms.MessageBoxIcon" /> values that specifies which
        /// icon to display in the message box.
        /// </param>
        public static DialogResult Show(string text, string details, MessageBoxIcon icon)
        {
            return Show(null as IWin32Window, text, details, null, icon);
        }

        /// <summary>
        /// Displays the message with non-default window title.
        /// </summary>
        /// 
        /// <remarks>
        /// <para>
        /// This class provides a standard message box that may contain standard
        /// graphical elements. The contents of the
        /// message box include Text.
        /// </para>
        /// </remarks>
        /// 
        /// <param name="text">
        /// The main displayed text of the message.
        /// </param>
        ///
        /// <param name="details">
        /// The text of the details of the message.
        /// </param>
        ///
        /// <param name="title">
        /// The title display of the message.
        /// </param>
        public static DialogResult Show(string text, string details, string title)
        {
            return Show(null as IWin32Window, text, details, title, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Displays the message with non-default window title.
        /// </summary>
        /// 
        /// <remarks>
        /// <para>
        /// This class provides a standard message box that may contain standard
        /// graphical elements. The contents of the
        /// message box include Text.
        /// </para>
        /// </remarks>
        /// 
        /// <param name="text">
        /// The main displayed text of the message.
        /// </param>
        ///
        /// <param name="details">
        /// The text of the details of the message.
        /// </param>
        ///
        /// <param name="title">
        /// The title display of the message.
        /// </param>
        ///
        /// <param name="icon">
        /// One of the <see cref="System.Windows.Forms.MessageBoxIcon" /> values that specifies which
        /// icon to display in the message box.
        /// </param>
        public static DialogResult Show(string text, string details, string title, MessageBoxIcon icon)
        {
            return Show(null as IWin32Window, text, details, title, icon);
        }

        /// <summary>
        /// Displays the message in a dialog box with non-default window title, same parent, and
        /// buttons.
        /// </summary>
        /// 
        /// <remarks>
        /// <para>
        /// This class provides a standard message box that may contain standard
        /// graphical elements. The contents of the
        /// message box include Text.
        /// </para>
        /// </remarks>
        /// 
        /// <param name="owner">
        /// Any object that implements <see cref="System.Windows.Forms.IWin32Window" />that represents
        /// the top-level window that will own this dialog.
        /// </param>
        /// 
        /// <param name="text">
        /// The main displayed text of the message.
        /// </param>
        public static DialogResult Show(IWin32Window owner, string text)
        {
            return Show(owner, text, null, null, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Displays the message in a dialog box with non-default window title, same parent, and
        /// buttons.
        /// </summary>
        /// 
        /// <remarks>
        /// <para>
        /// This class provides a standard message box that may contain standard
        /// graphical elements. The contents of the
        /// message box include Text.
        /// </para>
        /// </remarks>
        /// 
        /// <param name="owner">
        /// Any object that implements <see cref="System.Windows.Forms.IWin32Window" />that represents
        /// the top-level window that will own this dialog.
        /// </param>
        /// 
        /// <param name="text">
        /// The main displayed text of the message.
        /// </param>
        ///
        /// <param name="details">
        /// The text of the details of the message.
        /// </param>
        public static DialogResult Show(IWin32Window owner, string text, string details)
        {
            return Show(owner, text, details, null, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Displays the message in a dialog box with non-default window title, same parent, and
        /// buttons.
        /// </summary>
        /// 
        /// <remarks>
        /// <para>
        /// This class provides a standard message box that may contain standard
        /// graphical elements. The contents of the
        /// message box include Text.
        /// </para>
        /// </remarks>
        /// 
        /// <param name="owner">
        /// Any object that implements <see cref="System.Windows.Forms.IWin32Window" />that represents
        /// the top-level window that will own this dialog.
        /// </param>
        /// 
        /// <param name="text">
        /// The main displayed text of the message.
        /// </param>
        ///
        /// <param name="details">
        /// The text of the details of the message.
        /// </param>
        ///
        /// <param name="icon">
        /// One of the <see cref="System.Windows.Forms.MessageBoxIcon" /> values that specifies which
        /// icon to display in the message box.
        /// </param>
        public static DialogResult Show(IWin32Window owner, string text, string details, MessageBoxIcon icon)
        {
            return Show(owner, text, details, null, icon);
        }

        /// <summary>
        /// Displays the message in a dialog box with non-default window title, same parent, and
        /// buttons.
        /// </summary>
        /// 
        /// <remarks>
        /// <para>
        /// This class provides a standard message box that may contain standard
        /// graphical elements. The contents of the
        /// message box include Text.
        /// </para>
        /// </remarks>
        /// 
        /// <param name="owner">
        /// Any object that implements <see cref="System.Windows.Forms.IWin32Window" />that represents
        /// the top-level window that will own this dialog.
        /// </param>
        /// 
        /// <param name="text">
        /// The main displayed text of the message.
        /// </param>
        ///
        /// <param name="details">
        /// The text of the details of the message.
        /// </param>
        ///
        /// <param name="icon">
        /// One of the <see cref="System.Windows.Forms.MessageBoxIcon" /> values that specifies which
        /// icon to display in the message box.
        /// </param>
        ///
        /// <param name="showDetails">
        /// Collpase or expand the detail of the exception.
        /// </param>
        public static DialogResult Show(IWin32Window owner, string text, string details, MessageBoxIcon icon, bool showDetails)
        {
            return Show(owner, text, details, null, icon, showDetails);
        }

        /// <summary>
        /// Displays the message in a dialog box with non-default window title, same parent, and
        /// buttons.
        /// </summary>
        /// 
        /// <remarks>
        /// <para>
        /// This class provides a standard message box that may contain standard
        /// graphical elements. The contents of the
        /// message box include Text.
        /// </para>
        /// </remarks>
        /// 
        /// <param name="owner">
        /// Any object that implements <see cref="System.Windows.Forms.IWin32Window" />that represents
        /// the top-level window that will own this dialog.
        /// </param>
        /// 
        /// <param name="text">
        /// The main displayed text of the message.
        /// </param>
        ///
        /// <param name="details">
        /// The text of the details of the message.
        /// </param>
        ///
        /// <param name="title">
        /// The title display of the message.
        /// </param>
        public static DialogResult Show(IWin32Window owner, string text, string details, string title)
        {
            return Show(owner, text, details, title, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Displays the message in a dialog box with non-default window title, same parent, and
        /// buttons.
        /// </summary>
        /// 
        /// <remarks>
        /// <para>
        /// This class provides a standard message box that may contain standard
        /// graphical elements. The contents of the
        /// message box include Text.
        /// </para>
        /// </remarks>
        /// 
        /// <param name="owner">
        /// Any object that implements <see cref="System.Windows.Forms.IWin32Window" />that represents
        /// the top-level window that will own this dialog.
        /// </param>
        /// 
        /// <param name="text">
        /// The main displayed text of the message.
        /// </param>
        ///
        /// <param name="details">
        /// The text of the details of the message.
        /// </param>
        ///
        /// <param name="title">
        /// The title display of the message.
        /// </param>
        ///
        /// <param name="icon">
        /// One of the <see cref="System.Windows.Forms.MessageBoxIcon" /> values that specifies which
        /// icon to display in the message box.
        /// </param>
        public static DialogResult Show(IWin32Window owner, string text, string details, string title, MessageBoxIcon icon)
        {
            // A null title falls back to the product title. Details start collapsed.
            return Show(owner, text, details, title ?? Title, icon, false);
        }

        /// <summary>
        /// Displays the message in a dialog box with non-default window title, same parent, and
        /// buttons.
        /// </summary>
        /// 
        /// <remarks>
        /// <para>
        /// This class provides a standard message box that may contain standard
        /// graphical elements. The contents of the
        /// message box include Text.
        /// </para>
        /// </remarks>
        /// 
        /// <param name="owner">
        /// Any object that implements <see cref="System.Windows.Forms.IWin32Window" />that represents
        /// the top-level window that will own this dialog.
        /// </param>
        /// 
        /// <param name="text">
        /// The main displayed text of the message.
        /// </param>
        ///
        /// <param name="details">
        /// The text of the details of the message.
        /// </param>
        ///
        /// <param name="title">
        /// The title display of the message.
        /// </param>
        ///
        /// <param name="icon">
        /// One of the <see cref="System.Windows.Forms.MessageBoxIcon" /> values that specifies which
        /// icon to display in the message box.
        /// </param>
        ///
        /// <param name="showDetails">
        /// Collpase or expand the detail of the exception.
        /// </param>
        public static DialogResult Show(IWin32Window owner, string text, string details, string title, MessageBoxIcon icon, bool showDetails)
        {
            var info = new InfoBox();
            // The title is resolved again here because the overload taking showDetails passes null
            // straight through.
            return info.ShowDialog(owner, text, details, title ?? Title, icon, showDetails);
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Gets/sets the default version info of the InfoBox control.
        /// </summary>
        public static string DefaultVersionInfo { get; set; }

        /// <summary>
        /// Gets the effective title of the InfoBox control.
        /// </summary>
        private static string Title
        {
            get
            {
                // A null DefaultTitle is filled once from the assembly product name and then
                // reused. Setting it back to null makes the next dialog read the product name
                // again.
                if (DefaultTitle == null) {
                    DefaultTitle = AssemblyUtils.AssemblyProduct;
                }

                return DefaultTitle;
            }
        }

        /// <summary>
        /// Gets/sets the default title of the InfoBox control.
        /// </summary>
        public static string DefaultTitle
        { get; set; }

        private static string VersionInfo {
            get {
                if (DefaultVersionInfo == null) {
                    // Cached on first use like the title, and shared by every later dialog, the
                    // copy text and the e-mail body.
                    DefaultVersionInfo = AssemblyUtils.AssemblyVersion.ToString();
                }

                return DefaultVersionInfo;
            }
        }

        #endregion Properties

        #region Event Handlers

        private void m_details_Click(object sender, EventArgs e)
        {
            // The state is read from the detail box's visibility, so each click inverts whatever
            // is currently shown.
            ShowDetails(!m_detailText.Visible);
        }

        private void m_copy_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Cursor = Cursors.WaitCursor;

            var text = string.Format("{0}{1}{2}{1}{1}SOLRODOR Version: {3}", m_text.Text, Environment.NewLine, m_detailText.Text, VersionInfo);

            try
            {
                // The clipboard can be held by another process and throw. The finally block
                // restores the cursor either way.
                Clipboard.SetText(text);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void m_send_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Each part is percent-escaped so characters like "&", "?" and "#" cannot break the
            // mailto query. "%0a%0a" is already escaped (two line feeds) and is inserted raw,
            // because escaping it would turn "%" into "%25". EscapeDataString throws on null,
            // hence the fallback for the version.
            var text = string.Format("{0}{1}{2}{1}SOLRODOR Version: {3}", Uri.EscapeDataString(m_text.Text), "%0a%0a", Uri.EscapeDataString(m_detailText.Text), Uri.EscapeDataString(VersionInfo ?? string.Empty));
            // The recipient is left empty, so the mail client opens with no address filled in.
            text = string.Format("mailto:{0}?subject={1}&body={2}", string.Empty, "Error message", text);

            Cursor = Cursors.WaitCursor;

            try
            {
                // Process.Start hands the mailto URI to whichever handler the shell has registered
                // for it.
                Process.Start(text);
            }
            catch
            {
                // Every failure to launch ends here, so the cursor reset below is always reached.
                MsgBox.ErrorBox("Could not initiate your e-mail client.");
            }

            Cursor = Cursors.Default;
        }

        #endregion Event Handlers

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if disposing managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            // components stays null when the designer adds no non-visual components. The child
            // controls are disposed by the base class.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(InfoBox));
            this.m_ok = new System.Windows.Forms.Button();
            this.m_details = new System.Windows.Forms.Button();
            this.m_text = new System.Windows.Forms.Label();
            this.m_detailText = new System.Windows.Forms.TextBox();
            this.m_commandPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_send = new System.Windows.Forms.LinkLabel();
            this.m_copy = new System.Windows.Forms.LinkLabel();
            this.m_version = new System.Windows.Forms.Label();
            this.m_icon = new WelraTro.Toolkit.Forms.SmoothPictureBox();
            System.Windows.Forms.Panel panel1 = new System.Windows.Forms.Panel();
            panel1.SuspendLayout();
            this.m_commandPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_icon)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            panel1.Controls.Add(this.m_ok);
            panel1.Controls.Add(this.m_details);
            resources.ApplyResources(panel1, "panel1");
            panel1.Name = "panel1";
            this.m_commandPanel.SetRowSpan(panel1, 2);
            // 
            // m_ok
            // 
            resources.ApplyResources(this.m_ok, "m_ok");
            this.m_ok.BackColor = System.Drawing.Color.Transparent;
            this.m_ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_ok.Name = "m_ok";
            this.m_ok.UseVisualStyleBackColor = false;
            // 
            // m_details
            // 
            resources.ApplyResources(this.m_details, "m_details");
            this.m_details.BackColor = System.Drawing.Color.Transparent;
            this.m_details.Name = "m_details";
            this.m_details.UseVisualStyleBackColor = false;
            this.m_details.Click += new System.EventHandler(this.m_details_Click);
            // 
            // m_text
            // 
            resources.ApplyResources(this.m_text, "m_text");
            this.m_text.AutoEllipsis = true;
            this.m_text.Name = "m_text";
            // 
            // m_detailText
            // 
            resources.ApplyResources(this.m_detailText, "m_detailText");
            this.m_detailText.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_detailText.Name = "m_detailText";
            this.m_detailText.ReadOnly = true;
            // 
            // m_commandPanel
            // 
            resources.ApplyResources(this.m_commandPanel, "m_commandPanel");
            this.m_commandPanel.Controls.Add(this.m_send, 0, 1);
            this.m_commandPanel.Controls.Add(panel1, 1, 0);
            this.m_commandPanel.Controls.Add(this.m_copy, 0, 0);
            this.m_commandPanel.Name = "m_commandPanel";
            // 
            // m_send
            // 
            this.m_send.ActiveLinkColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.m_send.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.m_send, "m_send");
            this.m_send.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.m_send.LinkColor = System.Drawing.SystemColors.Highlight;
            this.m_send.Name = "m_send";
            this.m_send.TabStop = true;
            this.m_send.VisitedLinkColor = System.Drawing.SystemColors.Highlight;
            this.m_send.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.m_send_LinkClicked);
            // 
            // m_copy
            // 
            this.m_copy.ActiveLinkColor = System.Drawing.SystemColors.GradientActiveCaption;
            resources.ApplyResources(this.m_copy, "m_copy");
            this.m_copy.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_copy.Image = global::WelraTro.Toolkit.Forms.Properties.Resources.copy;
            this.m_copy.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.m_copy.LinkColor = System.Drawing.SystemColors.Highlight;
            this.m_copy.Name = "m_copy";
            this.m_copy.TabStop = true;
            this.m_copy.VisitedLinkColor = System.Drawing.SystemColors.Highlight;
            this.m_copy.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.m_copy_LinkClicked);
            // 
            // m_version
            // 
            resources.ApplyResources(this.m_version, "m_version");
            this.m_version.BackColor = System.Drawing.Color.Transparent;
            this.m_version.ForeColor = System.Drawing.SystemColors.GrayText;
            this.m_version.Name = "m_version";
            // 
            // m_icon
            // 
            this.m_icon.Icon = null;
            resources.ApplyResources(this.m_icon, "m_icon");
            this.m_icon.Name = "m_icon";
            this.m_icon.TabStop = false;
            // 
            // InfoBox
            // 
            this.AcceptButton = this.m_ok;
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.SystemColors.Window;
            this.CancelButton = this.m_ok;
            this.Controls.Add(this.m_version);
            this.Controls.Add(this.m_commandPanel);
            this.Controls.Add(this.m_detailText);
            this.Controls.Add(this.m_text);
            this.Controls.Add(this.m_icon);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InfoBox";
            this.ShowInTaskbar = false;
            panel1.ResumeLayout(false);
            this.m_commandPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_icon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
