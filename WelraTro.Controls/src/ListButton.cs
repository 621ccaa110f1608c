/*
 * A Label used as a selectable list entry: the Selected and hover flags choose how
 * OnPaintBackground paints, using the selected gradient, the hover gradient or a plain BackColor
 * fill. A left press selects the button when SelectOnClick allows it. The Selected setter raises
 * SelectedChanged and repaints on every assignment, and ListBar builds its single-selection
 * behaviour on that event. OnDrawTextAndImage lays out the image and text according to ImageAlign.
 */
using System;

namespace WelraTro.Controls
{
	public class ListButton : System.Windows.Forms.Label
	{
		private bool m_selected;
		private bool m_mouseHover;
		private System.ComponentModel.IContainer components;
		public event EventHandler SelectedChanged;

		private bool m_selectOnClick = true;
		public ListButton()
		{
			InitializeComponent();

			// Same font family at size 9, which this Font constructor treats as points.
			this.Font = new System.Drawing.Font(this.Font.FontFamily, 9);
			// AutoSize is off so that the ListBar can set the width and height itself.
			this.AutoSize = false;
			this.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.ForeColor = Styles.ButtonTextColor;
		}

		[System.ComponentModel.DefaultValue(true)]
		[System.ComponentModel.Description("Indicated whether the button should keep its selected state on click.")]
		public bool SelectOnClick { get{ return m_selectOnClick; } set{ m_selectOnClick = value; } }

		[System.ComponentModel.DefaultValue(false)]
		public bool Selected
		{
			get { return m_selected; }
			set
			{
				// No equality check: assigning the current value still raises SelectedChanged and
				// repaints.
				m_selected = value;
				OnSelectedChanged();
			}
		}		
		
		private void ListButton_MouseEnter(object sender, System.EventArgs e)
		{
			m_mouseHover = true;
			// Refresh repaints at once so the hover gradient appears or disappears immediately.
			Refresh();
		}

		private void ListButton_MouseLeave(object sender, System.EventArgs e)
		{
			m_mouseHover = false;
			Refresh();
		}

		/// <summary>
		/// Does not call the base method: the background is either one of the gradients or a fill
		/// with BackColor, with selection taking priority over hover.
		/// </summary>
		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
		{
			if (this.m_selected)
			{
				this.DrawControl(e.Graphics, Styles.SelectedGradient);
			}
			else if (this.m_mouseHover)
			{
				this.DrawControl(e.Graphics, Styles.HoverGradient);
			}
			else
			{
				using (System.Drawing.Brush brush = new System.Drawing.SolidBrush(this.BackColor))
					e.Graphics.FillRectangle(brush, this.ClientRectangle);
			}
		}

		private void OnSelectedChanged()
		{
			if (SelectedChanged != null)
				SelectedChanged(this, EventArgs.Empty);

			this.Refresh();
		}
		/// <summary>
		/// Fills the top half with a gradient from Color1 to Color2 and the bottom half with Color3
		/// to Color4 at the opposite angle, then draws a frame. Both brushes are sized to half the
		/// height, and TileFlipXY mirrors the gradient where a fill goes past the brush rectangle
		/// instead of restarting it. Height / 2 uses integer division, so for a height of 31 both
		/// halves are based on 15.
		/// </summary>
		private void DrawControl(System.Drawing.Graphics g, GradientSet gradient)
		{
			var bounds = ClientRectangle;
			var subBounds = new System.Drawing.Rectangle(0, 0, Width, Height / 2);

			using (var brush = new System.Drawing.Drawing2D.LinearGradientBrush(
				subBounds,
				gradient.Color1, gradient.Color2,
				90))
			using (var bottomBrush = new System.Drawing.Drawing2D.LinearGradientBrush(
				subBounds,
				gradient.Color3, gradient.Color4,
				-90))
			{
				brush.WrapMode = System.Drawing.Drawing2D.WrapMode.TileFlipXY;
				bottomBrush.WrapMode = System.Drawing.Drawing2D.WrapMode.TileFlipXY;
				
				g.FillRectangle(brush,
					1,
					1,
					Width - 2,
					Height / 2);
				g.FillRectangle(bottomBrush,
					1,
					Height / 2,
					Width - 2,
					Height / 2 - 1);

				using (System.Drawing.Pen borderPen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(219, 197, 121)),
					bgPen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(233, 223, 159)))
				{
					// White inner outline inset by one pixel, inside the border drawn next.
					g.DrawRectangle(System.Drawing.Pens.White,
						bounds.X + 1,
						bounds.Y + 1,
						bounds.Width - 3,
						bounds.Height - 3);

					// The four border lines stop one pixel short of each corner, and the short
					// bgPen segments below fill those corner pixels with a softer colour, which
					// gives the corners a rounded look.
					g.DrawLine(borderPen, bounds.X + 1, bounds.Y, bounds.Right - 2, bounds.Y);
					g.DrawLine(borderPen, bounds.X, bounds.Y + 1, bounds.X, bounds.Bottom - 2);
					g.DrawLine(borderPen, bounds.X + 1, bounds.Bottom - 1, bounds.Right - 2, bounds.Bottom - 1);
					g.DrawLine(borderPen, bounds.Right - 1, bounds.Y + 1, bounds.Right - 1, bounds.Bottom - 2);

					g.DrawLine(bgPen, bounds.X, bounds.Y + 1, bounds.X + 1, bounds.Y + 1);
					g.DrawLine(bgPen, bounds.X, bounds.Bottom - 2, bounds.X + 1, bounds.Bottom - 2);
					g.DrawLine(bgPen, bounds.Right - 1, bounds.Bottom - 2, bounds.Right - 2, bounds.Bottom - 2);
					g.DrawLine(bgPen, bounds.Right - 1, bounds.Y + 1, bounds.Right - 2, bounds.Y + 1);
				}
			}
		}
		/// <summary>
		/// Disabled buttons draw text in Styles.DisabledForeColor and a greyed image. Layout by
		/// ImageAlign: TopCenter puts the image centred at y = 2 with the text below it;
		/// MiddleCenter centres the image and draws no text; MiddleRight puts the text on the left
		/// and the image just to its right; any other value puts the image at x = 6, centred
		/// vertically, with the text to its right. Example for the default case: a 120x30 client
		/// area and a 16x16 image give the image at (6, 7) and a text rectangle at x = 16, 104 wide
		/// and 30 high.
		/// </summary>
		private void OnDrawTextAndImage(System.Drawing.Graphics g)
		{
			System.Drawing.SolidBrush textBrush;
			if (this.Enabled)
			{
				textBrush = new System.Drawing.SolidBrush(this.ForeColor);
			}
			else
			{
				textBrush = new System.Drawing.SolidBrush(Styles.DisabledForeColor);
			}

			System.Drawing.StringFormat drawFormat = WelraTro.Controls.DrawingUtils.GetStringFormat(this.TextAlign);
			// Show makes an '&' in the text underline the next character instead of being drawn.
			drawFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;

			g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

			if (this.Image != null)
			{
				System.Drawing.Rectangle strBounds = new System.Drawing.Rectangle();
				System.Drawing.Point imgBounds = new System.Drawing.Point(6, 4);
				
				switch (this.ImageAlign)
				{
					case System.Drawing.ContentAlignment.TopCenter:
						imgBounds.Y = 2;
						imgBounds.X = (this.ClientRectangle.Width - this.Image.Width) / 2;
						strBounds.Width = this.ClientRectangle.Width;
						strBounds.Height = this.ClientRectangle.Height - this.Image.Height - 4;
						strBounds.X = this.ClientRectangle.X;
						strBounds.Y = this.Image.Height;
						break;
					case System.Drawing.ContentAlignment.MiddleCenter:
						imgBounds.X = (this.ClientRectangle.Width - this.Image.Width) / 2;
						imgBounds.Y = (this.ClientRectangle.Height - this.Image.Height) / 2;
						strBounds.Width = 0;
						strBounds.Height = 0;
						strBounds.X = this.ClientRectangle.Width;
						strBounds.Y = this.ClientRectangle.Height;
						break;
					case System.Drawing.ContentAlignment.MiddleRight:
						strBounds.Width = this.ClientRectangle.Width - this.Image.Width - 8;
						strBounds.Height = this.ClientRectangle.Height;
						strBounds.X = 0;
						strBounds.Y = 0;

                        imgBounds.X = strBounds.Width;
                        imgBounds.Y = (this.ClientRectangle.Height / 2) - (this.Image.Height / 2);
						break;
					default:
						imgBounds.X = 6;
						imgBounds.Y = (this.ClientRectangle.Height / 2) - (this.Image.Height / 2);
						strBounds.Width = this.ClientRectangle.Width - this.Image.Width;
						strBounds.Height = this.ClientRectangle.Height;
						strBounds.X = this.Image.Width;
						strBounds.Y = 0;
						break;
				}
				if (this.Enabled)
					g.DrawImage(this.Image, imgBounds.X, imgBounds.Y);
				else
				{
					System.Windows.Forms.ControlPaint.DrawImageDisabled(
						g, this.Image, imgBounds.X, imgBounds.Y, this.BackColor);
				}

                if (System.Drawing.ContentAlignment.MiddleCenter != this.ImageAlign)
				    g.DrawString(this.Text, this.Font,
					    textBrush, strBounds, drawFormat);
			}
			else
			{
				System.Windows.Forms.Padding padding = this.Padding;
				// Without an image, the text is placed inside the control's Padding.
				g.DrawString(this.Text, this.Font, textBrush, new System.Drawing.Rectangle(padding.Left, padding.Top, Width - padding.Horizontal, Height - padding.Vertical), drawFormat);
			}
			textBrush.Dispose();
			drawFormat.Dispose();
		}

		#region Event Overrides
		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			// Only the left button selects, only when SelectOnClick is set, and only when not
			// already selected, so clicking a selected button raises no second SelectedChanged.
			if (e.Button == System.Windows.Forms.MouseButtons.Left && m_selectOnClick && !m_selected)
				this.Selected = true;

			base.OnMouseDown (e);
		}

		protected override void OnClick(EventArgs e)
		{
			base.OnClick (e);
		}

		#endregion

		#region Designer Generated Code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ListButton));
			this.SuspendLayout();
			// 
			// $this
			// 
			this.BackColor = System.Drawing.SystemColors.Window;
			this.MouseEnter += new System.EventHandler(this.ListButton_MouseEnter);
			this.MouseLeave += new System.EventHandler(this.ListButton_MouseLeave);
			resources.ApplyResources(this, "$this");
			this.ResumeLayout(false);
		}
        #endregion
    }
}
