using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WelraTro.Toolkit.Forms;

namespace WelraTro.Controls
{
  /// <summary>
  /// DividerLabel shows a text with a divider line.
  /// </summary>
  [DefaultEvent("CollapsedChanged")]
  public class DividerLabel : GradientPanel
  {
    private DividerAlignment m_dividerPosition;
    /// <summary>
    /// Must match the DefaultValue "204,204,204" on DividerColor so the designer does not serialize
    /// the default.
    /// </summary>
    private Color m_dividerColor = Color.FromArgb(204, 204, 204);
    private string m_text;
    private string m_right;
    private bool m_collapsed;
    private bool m_collapsible;

    /// <summary>
    /// Collapsed state of the control changed.
    /// </summary>
    public event EventHandler CollapsedChanged;

    #region Implementatin of Windows control

    /// <summary>
    /// Keeps the control height fixed when the size changes.
    /// </summary>
    protected override void OnSizeChanged(EventArgs e)
    {
      // Height is always 28. Setting Size here nests one more SizeChanged only when the height
      // differed; that pass sets the same size and stops.
      this.Size = new Size(Size.Width, 28);
      base.OnSizeChanged(e);
      Invalidate();
    }

    /// <summary>
    /// Sets or gets control text.
    /// </summary>
    [Browsable(true)]
    [Category("Appearance")]
    [Description("Caption text."), Bindable(true)]
    [DefaultValue("DividerLabel")]
    [EditorBrowsable(EditorBrowsableState.Always)]
    public override string Text
    {
      get
      {
        return m_text;
      }
      set
      {
        m_text = value;
        Invalidate();
      }
    }

    /// <summary>
    /// Hidden from the designer because SetCollapsible sets the cursor whenever Collapsible
    /// changes.
    /// </summary>
    [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public override Cursor Cursor
    {
      get
      {
        return base.Cursor;
      }
      set
      {
        base.Cursor = value;
      }
    }

    #endregion

    #region Implementation of DividerLabel

    /// <summary>
    /// Sets or gets divider alignment to bottom, center or below.
    /// </summary>
    [Description("The alignment of the divider line.")]
    [Category("Appearance"), DefaultValue(DividerAlignment.Center)]
    public DividerAlignment DividerAlignment
    {
      get {
        return m_dividerPosition;
      }
      set
      {
        m_dividerPosition = value;
        Invalidate();
      }
    }

    /// <summary>
    /// Sets or Gets color of the divider.
    /// </summary>
    [Description("Divider line color.")]
    [Category("Appearance"), DefaultValue(typeof(System.Drawing.Color), "204,204,204")]
    public Color DividerColor
    {
      get
      {
        return m_dividerColor;
      }
      set
      {
        m_dividerColor = value;
        Invalidate();
      }
    }

    /// <summary>
    /// Sets or Gets right text of divider label.
    /// </summary>
    [Browsable(true)]
    [Bindable(true)]
    [EditorBrowsable(EditorBrowsableState.Always)]
    [Category("Appearance")]
    [Description("Caption right text.")]
    [DefaultValue("")]
    public string RightText
    {
      get
      {
        return m_right;
      }
      set
      {
        m_right = value;
        Invalidate();
      }
    }

    /// <summary>
    /// Sets the state of collapsed control.
    /// </summary>
    [Description("Set collapse state.")]
    [Category("Appearance"), DefaultValue(false)]
    public bool Collapsed
    {
      get
      {
        return m_collapsed;
      }
      set
      {
        // CollapsedChanged fires on every set, even when the value is unchanged.
        m_collapsed = value;
        OnCollapsedChanged(EventArgs.Empty);
        Invalidate();
      }
    }

    /// <summary>
    /// Sets or Gets if the control is collapsible to display/hide the controls on same form contained by this divider label.
    /// </summary>
    [Description("Display expand/collapse icon.")]
    [Category("Appearance"), DefaultValue(false)]
    public bool Collapsible
    {
      get
      {
        return m_collapsible;
      }
      set
      {
        // Cursor and repaint happen only on an actual change.
        if(value != m_collapsible) {
          m_collapsible = value;
          SetCollapsible();
          Invalidate();
        }
      }
    }

    #endregion

    /// <summary>
    /// Creates new object of DividerLabel.
    /// </summary>
    public DividerLabel()
      : base()
    {
      this.DoubleBuffered = true;
      this.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      this.ForeColor = SystemColors.ControlText;
      this.Width = 200;

      Border = false;
      SelectOnClick = false;

      BackgroundGradient = Styles.BlueGradient;

      // Text starts as whatever Name holds at construction time.
      m_text = this.Name;
    }

    /// <summary>
    /// Paints the background, resetting the panel state when the control is not collapsible.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs e)
    {
      // A label that is not collapsible is always painted in PanelState.Normal.
      if(!m_collapsible)
        State = PanelState.Normal;
      base.OnPaintBackground(e);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);

      using(SolidBrush lineBrush = new SolidBrush(m_dividerColor)) {
        using(SolidBrush fgBrush = new SolidBrush(ForeColor)) {
          SizeF size = e.Graphics.MeasureString(m_text, this.Font);
          // Text is drawn 2 px from the left and centred vertically; example: height 28 and text
          // height 15 give y = 6.
          e.Graphics.DrawString(m_text, this.Font, fgBrush, 2, (this.Height - (int)size.Height) / 2);
          if(DividerAlignment == DividerAlignment.Center) {
            // Example: width 200, text width 60, collapsible: the line starts at x = 62 and is 112
            // px wide, leaving 24 px for the arrow and 4 px margin.
            Rectangle r = new Rectangle((int)size.Width + 2, this.Height / 2 + 1, this.Width - (int)size.Width - (m_collapsible ? 24 : 0) - 4, 1);
            e.Graphics.FillRectangle(lineBrush, r);
          }
          else if(DividerAlignment == DividerAlignment.Below) {
            Rectangle r = new Rectangle(2, this.Height - 2, this.Width - 4, 1);
            e.Graphics.FillRectangle(lineBrush, r);
          }

          if(!string.IsNullOrEmpty(m_right)) {
            size = e.Graphics.MeasureString(m_right, this.Font);
            // Right text is right-aligned, ending before the arrow area when collapsible.
            e.Graphics.DrawString(m_right, this.Font, fgBrush, this.Width - (int)size.Width - (m_collapsible ? 24 : 0) - 4,
              (this.Height - (int)size.Height) / 2);
          }
        }
      }

      if(m_collapsible) {
        // The arrow is drawn active while the mouse is inside the control; the repaints on enter
        // and leave keep this current.
        SetExpandImage(e.Graphics, this.ClientRectangle.Contains(this.PointToClient(MousePosition)));
      }
    }

    /// <summary>
    /// Sets custom cursor for collapse/expand icon.
    /// </summary>
    private void SetCollapsible()
    {
      if(m_collapsible) {
        Cursor = UIHelper.HandCursor;
      }
      else {
        Cursor = Cursors.Default;
      }
    }

    /// <summary>
    /// Sets if the collapsible icon can be active.
    /// </summary>
    private void SetExpandImage(Graphics g, bool active)
    {
      Image img;
      if(!m_collapsed) {
        img = (active ? WelraTro.Framework.Resources.Img_ArrowUp_32 : WelraTro.Framework.Resources.Img_ArrowUpInactive_32);
      }
      else {
        img = (active ? WelraTro.Framework.Resources.Img_ArrowDown_32 : WelraTro.Framework.Resources.Img_ArrowDownInactive_32);
      }
      // Arrow sits 22 px in from the right edge, centred vertically; example: a 32 px image at
      // height 28 gives y = -2.
      Point p = new Point(this.Width - 20 - 2, (this.Height - img.Height) / 2);
      g.DrawImage(img, p);
    }

    /// <summary>
    /// Override the double click to call click.
    /// </summary>
    protected override void OnDoubleClick(EventArgs e)
    {
      // A double click toggles like a single click, so fast clicks each flip the state.
      OnClick(e);
    }

    /// <summary>
    /// Override the click event to set change collapsed state.
    /// </summary>
    protected override void OnClick(EventArgs e)
    {
      if(m_collapsible) {
        // Toggled only when collapsible; Click is raised either way.
        Collapsed = !Collapsed;
        this.Invalidate();
      }
      base.OnClick(e);
    }

    /// <summary>
    /// Raises the MouseEnter event.
    /// </summary>
    protected override void OnMouseEnter(EventArgs e)
    {
      if(m_collapsible) {
        this.Invalidate();
      }
      base.OnMouseEnter(e);
    }

    /// <summary>
    /// Raises the MouseLeave event.
    /// </summary>
    protected override void OnMouseLeave(EventArgs e)
    {
      if(m_collapsible) {
        this.Invalidate();
      }
      base.OnMouseLeave(e);
    }

    /// <summary>
    /// Raises the CollapsedChanged event.
    /// </summary>
    protected void OnCollapsedChanged(EventArgs e)
    {
      if(CollapsedChanged != null) {
        CollapsedChanged(this, e);
      }
    }
  }
}
