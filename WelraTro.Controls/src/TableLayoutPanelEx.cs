/*
 * Turns on user painting, painting only in WM_PAINT and double buffering, so the table panel draws
 * each frame through an offscreen buffer.
 */
using System.Windows.Forms;

namespace WelraTro.Controls
{
  /// <summary>
  /// Summary description for TableLayoutPanelEx
  /// </summary>
  public class TableLayoutPanelEx : TableLayoutPanel
  {
    public TableLayoutPanelEx() :
      base()
    {
      this.SetStyle(ControlStyles.UserPaint, true);
      this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
      this.SetStyle(ControlStyles.DoubleBuffer, true);
    }
  }
}
