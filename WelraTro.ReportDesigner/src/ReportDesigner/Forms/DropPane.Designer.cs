using Infragistics.Win.Misc;
using System;
using System.Windows.Forms;

using WelraTro.Reporting;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Forms;

namespace WelraTro.ReportDesigner.Forms
{
	public class DropPane : System.Windows.Forms.UserControl
	{
		private System.Nullable<int> _hwnd;
		private System.ComponentModel.IContainer components;

		public DropPane(System.Nullable<int> hwnd)
		{
			InitializeComponent();
			_hwnd = hwnd;

			_contentPanel.RowCount = 0;
			_contentPanel.RowStyles.Clear();
		}

		public int Hwnd
		{
			get
			{
				if (_hwnd == null) throw new System.Exception("Missing window handle");
				return (int)_hwnd;
			}
		}

		public DesignerAddIn DesignerAddIn
		{
			get
			{
				return Globals.GetDesignerAddIn(Hwnd);
			}
		}

		internal DesignEnvironment Env
		{
			get
			{
				return DesignerAddIn.DesignerApp.CurrentEnvironment;
			}
		}

		public override bool AllowDrop
		{
			get
			{
				return base.AllowDrop;
			}
			set
			{
				base.AllowDrop = value;
				_contentPanel.AllowDrop = value;
			}
		}

		public void SetWindowHandle(int hwnd)
		{
			_hwnd = hwnd;
		}

		public void RefreshList()
		{
			if (!this.IsHandleCreated)
			{
				RefreshList1();
			}
			else
			{
				UIHelper.SyncInvoke(this, new MethodInvoker(RefreshList1));
			}
		}

		void RefreshList1()
		{
			_contentPanel.SuspendLayout();
			try
			{
				RemoveControls();
				Populate();
			}
			catch (System.Exception ex)
			{
				EventLogger.LogError(ex.Message, 1001, ex);
				InfoBox.Show(DesignerAddIn.ExcelWindow, ex);
			}
			_contentPanel.ResumeLayout();
		}
		protected void AddControl(FilterControl ctl)
		{
			ctl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

			ctl.EditButton.Click += new System.EventHandler(EditButton_Click);
			ctl.DeleteButton.Click += new System.EventHandler(DeleteButton_Click);
			_contentPanel.Controls.Add(ctl);
		}

		protected virtual void Populate()
		{
		}

		protected virtual void Drag(ModuleInfo info, DragEventArgs e)
		{
		}

		protected virtual void Drop(ModuleInfo info)
		{
		}

		protected virtual void Drop(ParameterNode node)
		{
		}

		protected virtual void Drop(FunctionNode node)
		{
		}

		protected virtual void Drop(DrillToDefinitionNode node)
		{
		}

		protected virtual bool Edit(ModuleInfo info, FilterControl ctl)
		{
			return false;
		}

		protected virtual bool Delete(FilterControl ctl)
		{
			return true;
		}

		protected virtual void Unload(FilterControl ctl)
		{
		}

		protected void RemoveControls()
		{
			foreach (FilterControl ctl in _contentPanel.Controls)
			{
				ctl.EditButton.Click -= new System.EventHandler(EditButton_Click);
				ctl.DeleteButton.Click -= new System.EventHandler(DeleteButton_Click);
				Unload(ctl);
			}
			_contentPanel.Controls.Clear();
			_ultraGroup.Refresh();
		}

		private void DropPanel_DragOver(object sender, DragEventArgs e)
		{
			ModuleInfo info;
			if (e.Data.GetDataPresent("ModuleInfo"))
			{
				info = (ModuleInfo)e.Data.GetData("ModuleInfo");
			}
			else
			{
				info = null;
			}
			e.Effect = info != null && !_contentPanel.Controls.ContainsKey(info.UniqueName) ?
				DragDropEffects.Copy :
				DragDropEffects.None;

			Drag(info, e);
		}

		private void DropPanel_DragDrop(object sender, DragEventArgs e)
		{
			DesignerAddIn.FailSafeMethod(delegate
			{
				var success = true;
				if (e.Data.GetDataPresent("ModuleInfo"))
				{
					var info = (ModuleInfo)e.Data.GetData("ModuleInfo");
					Drop(info);
				}
				else if (e.Data.GetDataPresent("ParameterNode"))
				{
					var node = (ParameterNode)e.Data.GetData("ParameterNode");
					Drop(node);
				}
				else if (e.Data.GetDataPresent("FunctionNode"))
				{
					var node = (FunctionNode)e.Data.GetData("FunctionNode");
					Drop(node);
				}
				else if (e.Data.GetDataPresent("DrillToDefinitionNode"))
				{
					var node = (DrillToDefinitionNode)e.Data.GetData("DrillToDefinitionNode");
					Drop(node);
				}
				else
				{
					success = false;
				}
				if (success) Env.SetModified(true);
			});
		}

		private void EditButton_Click(object sender, System.EventArgs e)
		{
			DesignerAddIn.FailSafeMethod(delegate
			{
				var ctl = (FilterControl)((Control)sender).Parent;
				var info = (ModuleInfo)ctl.Tag;
				if (Edit(info, ctl)) Env.SetModified(true);
			});
		}

		private void DeleteButton_Click(object sender, System.EventArgs e)
		{
			DesignerAddIn.FailSafeMethod(delegate
			{
				var ctl = (FilterControl)((Control)sender).Parent;
				if (Delete(ctl))
				{
					ctl.EditButton.Click -= new System.EventHandler(EditButton_Click);
					ctl.DeleteButton.Click -= new System.EventHandler(DeleteButton_Click);
					Unload(ctl);
					_contentPanel.SuspendLayout();
					_contentPanel.Controls.Remove(ctl);
					_contentPanel.RowCount = 0;
					_contentPanel.ResumeLayout();
					Env.SetModified(true);
				}
			});
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DropPane));
			this._ultraGroup = new Infragistics.Win.Misc.UltraGroupBox();
			this._contentPanel = new System.Windows.Forms.TableLayoutPanel();
			((System.ComponentModel.ISupportInitialize)(this._ultraGroup)).BeginInit();
			this._ultraGroup.SuspendLayout();
			this.SuspendLayout();
			// 
			// _ultraGroup
			// 
			this._ultraGroup.CaptionAlignment = Infragistics.Win.Misc.GroupBoxCaptionAlignment.Near;
			this._ultraGroup.Controls.Add(this._contentPanel);
			resources.ApplyResources(this._ultraGroup, "_ultraGroup");
			this._ultraGroup.Name = "_ultraGroup";
			this._ultraGroup.ViewStyle = Infragistics.Win.Misc.GroupBoxViewStyle.Office2007;
			// 
			// _contentPanel
			// 
			this._contentPanel.AllowDrop = true;
			resources.ApplyResources(this._contentPanel, "_contentPanel");
			this._contentPanel.BackColor = System.Drawing.Color.Transparent;
			this._contentPanel.Name = "_contentPanel";
			this._contentPanel.DragDrop += new System.Windows.Forms.DragEventHandler(this.DropPanel_DragDrop);
			this._contentPanel.DragOver += new System.Windows.Forms.DragEventHandler(this.DropPanel_DragOver);
			// 
			// DropPane
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this._ultraGroup);
			this.DoubleBuffered = true;
			this.Name = "DropPane";
			((System.ComponentModel.ISupportInitialize)(this._ultraGroup)).EndInit();
			this._ultraGroup.ResumeLayout(false);
			this._ultraGroup.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
		protected UltraGroupBox _ultraGroup;
		protected TableLayoutPanel _contentPanel;
	}
}
