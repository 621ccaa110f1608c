using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace WelraTro.Controls
{
  /// <summary>
  /// Represents a Windows command link button control.
  /// </summary>
  public class CommandLink : System.Windows.Forms.Button
  {
    /// <summary>
    /// Sent with IMAGE_ICON, so the handle passed must be an icon handle, never a bitmap.
    /// </summary>
    private const int BM_SETIMAGE = 0xF7;

    private IntPtr m_hicon = IntPtr.Zero;

    [DllImport("user32.dll", EntryPoint = "DestroyIcon", SetLastError = true)]
    private static extern bool DestroyIconNative(IntPtr hIcon);

    // Where user32 or its DestroyIcon is absent (Mono) nothing is destroyed.
    private static void DestroyIcon(IntPtr hIcon)
    {
      try {
        DestroyIconNative(hIcon);
      }
      catch (DllNotFoundException) {
      }
      catch (EntryPointNotFoundException) {
      }
    }

    /// <summary>
    /// Creates a new instance of the CommandLink class.
    /// </summary>
    public CommandLink()
      : base()
    {
      // Nothing
    }

    /// <summary>
    /// Gets the required creation parameters when the control handle is created.
    /// </summary>
    protected override System.Windows.Forms.CreateParams CreateParams
    {
      get
      {
        System.Windows.Forms.CreateParams CP = base.CreateParams;
        // The native command link style is applied only on Vista or later; older systems get a
        // plain button styled in InitLayout.
        if(WelraTro.Toolkit.Forms.UIHelper.Vista.IsVistaOrLater) {
          CP.Style |= NativeAPI.BS_COMMANDLINK;
        }
        return CP;
      }
    }

    private string m_text;

    /// <summary>
    /// Called by the control after layout has been completed.
    /// </summary>
    protected override void InitLayout()
    {
      // FlatStyle.System lets the native control draw the command link; older systems get a
      // standard button with a green arrow at the left.
      if(WelraTro.Toolkit.Forms.UIHelper.Vista.IsVistaOrLater) {
        FlatStyle = System.Windows.Forms.FlatStyle.System;
      }
      else {
        FlatStyle = System.Windows.Forms.FlatStyle.Standard;
        base.Image = WelraTro.Framework.Resources.nav_right_green;
        ImageAlign = ContentAlignment.MiddleLeft;
      }
      base.InitLayout();
    }

    /// <summary>
    /// Gets or sets the primary text assigned to the button.
    /// </summary>
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Always)]
    [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
    [System.ComponentModel.Bindable(true)]
    public override string Text
    {
      get
      {
        return base.Text;
      }
      set
      {
        // m_text keeps the primary text apart from the note, since on older systems the note is
        // folded into base.Text.
        m_text = value;
        if(WelraTro.Toolkit.Forms.UIHelper.Vista.IsVistaOrLater) {
          base.Text = value;
        } else {
          // Example: Text "Open", Note "Last run" gives "Open\nLast run"; with a null or empty
          // note the text stands alone.
          base.Text = m_text + ((!string.IsNullOrEmpty(m_note)) ? "\n" + m_note : null);
        }
      }
    }

    private string m_note;

    /// <summary>
    /// Gets or sets the note on the command link.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Always)]
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
    [System.ComponentModel.Bindable(true)]
    [System.ComponentModel.Localizable(true)]
    public string Note
    {
      get
      {
        return m_note;
      }
      set
      {
        m_note = value;
        if(WelraTro.Toolkit.Forms.UIHelper.Vista.IsVistaOrLater) {
          // On Vista or later the note goes to the native control, which needs a window handle
          // first.
          SetNoteWhenHandleIsCreated();
        } else {
          base.Text = m_text + ((!string.IsNullOrEmpty(m_note)) ? "\n" + m_note : null);
        }
      }
    }

    private bool m_useIcon = true;
    private Bitmap m_image;
    /// <summary>
    /// Gets or sets the image that is displayed on a button control.
    /// </summary>
    [System.ComponentModel.Category("Appearance")]
    [System.ComponentModel.Description("Gets or sets the image that is displayed on a button control.")]
    [System.ComponentModel.DefaultValue(null)]
    public new Bitmap Image
    {
      get
      {
        return m_image;
      }
      set
      {
        m_image = value;
        // A non-null bitmap switches to bitmap mode and clears Icon; null leaves the mode
        // unchanged.
        if(value != null) {
          m_useIcon = false;
          Icon = null;
        }
        // Reading Handle in SetShield and SetImage creates the window handle if it does not exist
        // yet.
        SetShield(false);
        SetImage();
      }
    }

    private Icon m_icon;
    /// <summary>
    /// Gets or sets the icon that is displayed on a button control.
    /// </summary>
    [System.ComponentModel.Category("Appearance")]
    [System.ComponentModel.Description("Gets or sets the icon that is displayed on a button control.")]
    [System.ComponentModel.DefaultValue(null)]
    public Icon Icon
    {
      get {
        return m_icon;
      }
      set
      {
        m_icon = value;
        if (m_icon != null)
        {
          m_useIcon = true;
        }
        SetShield(false);
        SetImage();
      }
    }

    /// <summary>
    /// Refreshes the image displayed on the button.
    /// </summary>
    [System.ComponentModel.Description("Refreshes the image displayed on the button.")]
    public void SetImage()
    {
      IntPtr image = IntPtr.Zero;
      IntPtr oldHicon = m_hicon;
      m_hicon = IntPtr.Zero;
      if (!m_useIcon)
      {
        if (m_image != null)
        {
          // The bitmap is turned into an icon handle to match the IMAGE_ICON message type.
          image = m_image.GetHicon();
          m_hicon = image;
        }
      }
      else
      {
        if (m_icon != null)
        {
          image = m_icon.Handle;
        }
      }
      // A zero handle removes the image from the button.
      NativeAPI.SendMessage(Handle, BM_SETIMAGE, new IntPtr(NativeAPI.IMAGE_ICON), image);
      if (oldHicon != IntPtr.Zero)
      {
        DestroyIcon(oldHicon);
      }
    }

    private bool m_showShield;
    /// <summary>
    /// Displays a shield icon on the button for elevation required task.
    /// </summary>
    /// <param name="Value">true to display the icon; false to remove it.</param>
    public void SetShield(bool Value)
    {
      m_showShield = Value;
      // lParam 1 shows the shield and 0 removes it.
      NativeAPI.SendMessage(Handle, NativeAPI.BCM_SETSHIELD, IntPtr.Zero, new IntPtr(m_showShield ? 1 : 0));
    }

    /// <summary>
    /// Sets the note command when the underlining handle is created.
    /// </summary>
    private void SetNoteWhenHandleIsCreated()
    {
      if(IsHandleCreated) {
        WelraTro.Toolkit.Forms.UIHelper.Vista.SetNote(this, Note);
      } else {
        // Without a handle, the note is sent from HandleCreated; that handler then unsubscribes
        // itself.
        this.HandleCreated += SetNoteOnCreatedHandle;
      }
    }

    /// <summary>
    /// Sets the note command.
    /// </summary>
    private void SetNoteOnCreatedHandle(object sender, EventArgs e)
    {
      WelraTro.Toolkit.Forms.UIHelper.Vista.SetNote(this, Note);
      this.HandleCreated -= SetNoteOnCreatedHandle;
    }

    /// <summary>
    /// Releases the resources used by the control.
    /// </summary>
    /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unman aged resources.</param>
    protected override void Dispose(bool disposing)
    {
      // Unsubscribes in case the handle was never created and the handler is still attached.
      this.HandleCreated -= SetNoteOnCreatedHandle;
      base.Dispose(disposing); 
      if (m_hicon != IntPtr.Zero)
      {
        DestroyIcon(m_hicon);
        m_hicon = IntPtr.Zero;
      }
    }
  }
}
