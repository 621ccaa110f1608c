/*
 * Shows a hint in the empty text box by sending EM_SETCUEBANNER to the native edit control when
 * the banner changes and again when the handle is created. ActualText reports text equal to the
 * banner as empty.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace WelraTro.Controls
{
  public class CueTextBox : TextBox
  {
    private const uint ECM_FIRST = 0x1500;
    /// <summary>
    /// ECM_FIRST + 1 = 0x1501, the cue banner message.
    /// </summary>
    private const uint EM_SETCUEBANNER = ECM_FIRST + 1;
    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    private static extern IntPtr SendMessage(HandleRef hWnd, uint Msg, IntPtr wParam, string lParam);

    private string m_cueBanner;

    [
    Description("Text to display in the textbox when it's empty.")
    ]
    public string CueBanner
    {
      get { return m_cueBanner; }
      set
      {
        m_cueBanner = value;
        UpdateCue();
      }
    }

    public string ActualText
    {
      get
      {
        // Text that equals the banner after trimming counts as empty; "  Search " with the banner
        // "Search" gives an empty string.
        return Text.Trim() == m_cueBanner ? string.Empty : Text;
      }
      set
      {
        Text = value;
      }
    }
    private Color m_foreColor = SystemColors.WindowText;

    /// <summary>
    /// A banner set before the handle exists is not sent, so it is sent here.
    /// </summary>
    protected override void OnHandleCreated(EventArgs e) {
      UpdateCue();
      base.OnHandleCreated(e);
    }

    private void UpdateCue() {
      if(IsHandleCreated) {
        try {
          SendMessage(new HandleRef(this, Handle), EM_SETCUEBANNER, IntPtr.Zero, m_cueBanner);
        } catch(DllNotFoundException) {
        }
      }
    }
  }
}
