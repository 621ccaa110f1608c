/*
 * Base form for a multi-page wizard: a subclass supplies PageCount and overrides ShowPage,
 * ValidatePage, LoadWizard, FinishWizard, CancelWizard and ShowHelp, while this class drives
 * navigation. On load it calls LoadWizard and then shows page 0 when there are pages. Next
 * validates and either advances or, on the last page, finishes and sets the OK result that closes
 * the dialog. Errors from these hooks are logged and shown instead of propagating.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Forms;
using WelraTro.Framework;


namespace WelraTro.Controls
{
	//============================================================
	//A dialog box with multiple pages for entering data 
	//a la a Wizard.
	//============================================================
	public partial class WizardDialog : Form
	{
        public WizardDialog()
		{
			InitializeComponent();
            m_help.Image = Resources.Img_help_16;
		}
        public int CurrentPage
        {
            get;
            private set;
        }
        protected virtual int PageCount
        {
            get
            {
                return 0;
            }
        }
        /// <summary>
        /// CurrentPage takes whatever ShowPage returns, so an override may redirect to another
        /// page. If ShowPage throws, CurrentPage keeps its old value and the buttons are still
        /// refreshed.
        /// </summary>
        protected void ChangePage(int page)
        {
            // Valid pages run from 0 to PageCount - 1. Previous is disabled on page 0, so its
            // click never asks for page -1.
            if (page < 0 || page >= PageCount)
            {
                throw new System.InvalidOperationException("Page index out of bounds.");
            }
            try
            {
                Cursor = Cursors.WaitCursor;
                ContentPanel.SuspendLayout();
                CurrentPage = ShowPage(page);
            }
            catch (Exception err)
            {
                EventLogger.LogError(err.Message, 1001, err);
                InfoBox.Show(this, err);
            }
            finally
            {
                ContentPanel.ResumeLayout();
                UpdateWizardButtons();
                Cursor = Cursors.Default;
            }
        }
        protected void UpdateWizardButtons()
        {
            m_previous.Enabled = CurrentPage > 0;
            // Example: with PageCount 3 the Next button reads Finish on page 2, and Previous is
            // disabled on page 0.
            m_next.Text = CurrentPage >= (PageCount - 1)
                ? Resources.WizardFinish : Resources.WizardNext;
        }
        protected virtual void LoadWizard()
        {
        }
        protected virtual void FinishWizard()
        {
        }
        protected virtual bool CancelWizard()
        {
            return true;
        }
        protected virtual bool ValidatePage()
        {
            return true;
        }
        protected virtual int ShowPage(int page)
        {
            return page;
        }
        protected virtual void ShowHelp()
        {
        }
        private void WizardDialog_Load(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                LoadWizard();
                // With no pages ChangePage would throw, so it is skipped.
                if (PageCount > 0)
                {
                    ChangePage(0);
                }
            }
            catch (Exception err)
            {
                EventLogger.LogError(err.Message, 1001, err);
                InfoBox.Show(this, err);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }
        private void m_previous_Click(object sender, EventArgs e)
        {
            ChangePage(CurrentPage - 1);
        }
        private void m_next_Click(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.WaitCursor;
                // If ValidatePage returns false, the page stays and, on the last page,
                // FinishWizard is not called.
                if (CurrentPage < (PageCount - 1))
                {
                    if (ValidatePage())
                    {
                        ChangePage(CurrentPage + 1);
                    }
                }
                else if (ValidatePage())
                {
                    // DialogResult is set only after FinishWizard returns, so an exception from it
                    // keeps the dialog open.
                    FinishWizard();
                    this.DialogResult = System.Windows.Forms.DialogResult.OK;
                }
            }
            catch (Exception err)
            {
                EventLogger.LogError(err.Message, 1001, err);
                InfoBox.Show(this, err);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }
        private void m_cancel_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            // The cancel button already carries the Cancel result; resetting it to None keeps the
            // dialog open when the subclass refuses to cancel.
            if (!CancelWizard())
            {
                DialogResult = System.Windows.Forms.DialogResult.None;
            }
            Cursor = Cursors.Default;
        }

        private void m_help_Click(object sender, EventArgs e)
        {
            try
            {
                ShowHelp();
            }
            catch (Exception err)
            {
                EventLogger.LogError(err.Message, 1001, err);
                InfoBox.Show(this, err);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }
	}
}
