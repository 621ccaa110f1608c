/*
 * A status panel with a message label, a small loading image and two link labels whose clicks are
 * re-raised through the control's own events. Both Show overloads reset the label, links and
 * loader. The progress overload then shows the loader, switches to the wait cursor and pumps
 * pending messages so the text paints during long work on the UI thread.
 */
using System.Windows.Forms;

namespace WelraTro.Controls
{
	public class StatusControl : UserControl
	{
		public event LinkLabelLinkClickedEventHandler Link1Clicked;
		public event LinkLabelLinkClickedEventHandler Link2Clicked;

		public StatusControl()
		{
			InitializeComponent();

			// Forwarding keeps the sender as the LinkLabel, so handlers receive the inner control
			// rather than the StatusControl.
			Link1.LinkClicked += delegate (object sender, LinkLabelLinkClickedEventArgs e)
			{
				if (Link1Clicked != null)
				{
					Link1Clicked(sender, e);
				}
			};

			Link2.LinkClicked += delegate (object sender, LinkLabelLinkClickedEventArgs e)
			{
				if (Link2Clicked != null)
				{
					Link2Clicked(sender, e);
				}
			};

			m_statusLoading.Image = (System.Drawing.Image)WelraTro.Framework.Resources.loader;
		}

		public void Show(string text, bool showProgress)
		{
			Show(text, false, false);
			m_statusLoading.Visible = showProgress;
			Cursor = showProgress ? Cursors.WaitCursor : Cursors.Default;
			Application.DoEvents();
		}

		public void Show(string text, bool showLink1, bool showLink2)
		{
			m_statusLoading.Visible = false;
			m_statusLabel.Text = text;
			// Refresh repaints the label at once instead of waiting for the next paint message.
			m_statusLabel.Refresh();
			Link1.Visible = showLink1;
			Link2.Visible = showLink2;
			base.Show();
			Cursor = Cursors.Default;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Link2 = new System.Windows.Forms.LinkLabel();
			this.Link1 = new System.Windows.Forms.LinkLabel();
			this.m_statusLabel = new System.Windows.Forms.Label();
			this.m_statusLoading = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.m_statusLoading)).BeginInit();
			this.SuspendLayout();
			// 
			// Link2
			// 
			this.Link2.AutoSize = true;
			this.Link2.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(102)))), ((int)(((byte)(153)))));
			this.Link2.Location = new System.Drawing.Point(85, 37);
			this.Link2.Name = "Link2";
			this.Link2.Size = new System.Drawing.Size(31, 13);
			this.Link2.TabIndex = 30;
			this.Link2.TabStop = true;
			this.Link2.Text = "link2";
			this.Link2.VisitedLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(102)))), ((int)(((byte)(153)))));
			// 
			// Link1
			// 
			this.Link1.AutoSize = true;
			this.Link1.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(102)))), ((int)(((byte)(153)))));
			this.Link1.Location = new System.Drawing.Point(85, 20);
			this.Link1.Name = "Link1";
			this.Link1.Size = new System.Drawing.Size(31, 13);
			this.Link1.TabIndex = 29;
			this.Link1.TabStop = true;
			this.Link1.Text = "link1";
			this.Link1.VisitedLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(102)))), ((int)(((byte)(153)))));
			// 
			// m_statusLabel
			// 
			this.m_statusLabel.AutoEllipsis = true;
			this.m_statusLabel.BackColor = System.Drawing.Color.Transparent;
			this.m_statusLabel.Location = new System.Drawing.Point(26, 0);
			this.m_statusLabel.Name = "m_statusLabel";
			this.m_statusLabel.Size = new System.Drawing.Size(332, 74);
			this.m_statusLabel.TabIndex = 2;
			this.m_statusLabel.Text = "Status";
			this.m_statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// m_statusLoading
			// 
			this.m_statusLoading.Location = new System.Drawing.Point(9, 25);
			this.m_statusLoading.Name = "m_statusLoading";
			this.m_statusLoading.Size = new System.Drawing.Size(16, 16);
			this.m_statusLoading.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.m_statusLoading.TabIndex = 3;
			this.m_statusLoading.TabStop = false;
			// 
			// StatusControl
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_statusLoading);
			this.Controls.Add(this.Link2);
			this.Controls.Add(this.Link1);
			this.Controls.Add(this.m_statusLabel);
			this.Name = "StatusControl";
			((System.ComponentModel.ISupportInitialize)(this.m_statusLoading)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		public LinkLabel Link2;
		public LinkLabel Link1;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label m_statusLabel;
		private System.Windows.Forms.PictureBox m_statusLoading;
	}
}
