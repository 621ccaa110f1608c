using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WelraTro.Toolkit.Forms;

namespace WelraTro.Controls
{
  /// <summary>
  /// Summary description for CommandPanel.
  /// </summary>
  [DefaultEvent("Click")]
  public partial class CommandPanel : UserControl
  {
    #region ** Command Text

    /// <summary>
    /// Gets or sets the primary text assigned to the panel.
    /// </summary>
    [Browsable(true)]
    [EditorBrowsable(EditorBrowsableState.Always)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Bindable(true)]
    public override string Text
    {
      get
      {
        return m_link.Text;
      }
      set
      {
        m_link.Text = value;
      }
    }

    /// <summary>
    /// Gets or sets the note on the command panel.
    /// </summary>
    [Localizable(true)]
    public string Note
    {
      get
      {
        return m_note.Text;
      }
      set
      {
        m_note.Text = value;
      }
    }

    /// <summary>
    /// Gets or sets the image that is displayed on a panel control.
    /// </summary>
    [DefaultValue(null)]
    public Image Image
    {
      get
      {
        return m_image.Image;
      }
      set
      {
        m_image.Image = value;
      }
    }

    /// <summary>
    /// Read only when the pointer enters the panel, so a change shows on the next hover.
    /// </summary>
    private bool m_enablehelp;
    /// <summary>
    /// Gets or Sets Property to enable help on command panel.
    /// </summary>
    public bool EnableHelp
    {
      get
      {
        return m_enablehelp;
      }
      set
      {
        m_enablehelp = value;
      }
    }
    #endregion

    public CommandPanel()
    {
      InitializeComponent();

      m_help.Image = WelraTro.Framework.Resources.Img_help_16;
      m_image.Cursor = UIHelper.HandCursor;
      m_help.Cursor = UIHelper.HandCursor;
      m_panel.BackgroundGradient = Styles.BlueGradient;

      // The help icon is visible only while the pointer is over the panel, and enter and leave are
      // raised as this control's own events.
      m_panel.MouseEnter += (sender, e) =>
      {
        if(m_help.Visible)
          return;
        m_help.Visible = m_enablehelp;
        OnMouseEnter(e);
      };
      m_panel.MouseLeave += (sender, e) => LeavePanel(e, m_help.Bounds);
      m_help.MouseLeave += (sender, e) => LeavePanel(e, m_panel.ClientRectangle);
      m_panel.MouseDown += (sender, e) => m_helpclicked = false;
    }

    private void LeavePanel(EventArgs e, Rectangle stillOver)
    {
      // Moving between the panel and its help icon is no leave.
      if(m_help.Visible && stillOver.Contains(m_panel.PointToClient(Cursor.Position)))
        return;
      m_help.Visible = false;
      OnMouseLeave(e);
    }

    private void m_panel_MouseUp(object sender, MouseEventArgs e)
    {
      // A help icon click sets the flag; a panel MouseUp that follows it without a panel
      // MouseDown only clears it and raises neither Click nor MouseUp.
      if(m_helpclicked) {
        m_helpclicked = false;
      }
      else {
        // Only a single left-button click raises Click; double clicks and other buttons do not.
        if(e.Clicks == 1 && e.Button == MouseButtons.Left) {
          OnClick(e);
        }
        base.OnMouseUp(e);
      }
    }

    #region ** Help Support

    private bool m_helpclicked;
    /// <summary>
    /// HelpClicked event that is raised when the help icon is clicked.
    /// </summary>
    public event EventHandler HelpClicked;

    /// <summary>
    /// Raises the HelpClicked event.
    /// </summary>
    /// <param name="e">The event data.</param>
    protected virtual void OnHelpClicked(EventArgs e)
    {
      if(this.HelpClicked != null)
        this.HelpClicked(this, e);
    }

    private void m_help_Click(object sender, EventArgs e)
    {
      m_helpclicked = true;
      OnHelpClicked(e);
    }

    #endregion
  }
}
