/*
 * Lists the expression sets of one integration in a single-selection list view, and its toolbar
 * lets the user create, edit, delete, duplicate, import, export and reload them. The host must set
 * Context before calling Populate. RefreshList then reads the setup from
 * Context.ExpressionsService, loads each set in full and stores it in its list item's Tag, which
 * the selection helpers read back. Saves and deletes go through SaveExpressionSet or
 * DeleteExpressionSet, which set the ExpressionSetChanged flag, and each is followed by
 * RefreshList so the list and the cached setup match the service. Selection changes raise
 * SelectedExpressionSetChanged, and UpdateUI re-evaluates which toolbar buttons are enabled.
 */
#region Using

using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using WelraTro.Framework;
using WelraTro.Reporting;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Forms;

#endregion Using

namespace WelraTro.Controls.Configuration
{
    public partial class ExpressionsControl : UserControl
    {
        #region Ctors

        public ExpressionsControl()
        {
            InitializeComponent();

            m_new.Image = Resources.Img_document_new_16;
            m_edit.Image = Resources.Img_document_edit_16;
            m_delete.Image = Resources.Img_document_delete_16;
            m_duplicate.Image = Resources.documents;
            m_import.Image = Resources.Img_document_into_16;
            m_export.Image = Resources.document_out;
            m_refresh.Image = Resources.Img_refresh_16;

            UIHelper.Vista.SetVistaTheme(m_list);

            // A true Tag marks the buttons that UpdateUI keeps enabled with no selection. Items
            // whose Tag stays null, including both separators, follow the selection instead.
            m_new.Tag = m_import.Tag = m_refresh.Tag = true;
        }

        #endregion Ctors

        #region Public Methods

        public void Populate()
        {
            // RefreshList dereferences Context, so calling this before the host assigns it fails
            // here with a clear message.
            if (Context == null)
            {
                throw new InvalidOperationException("Context not set");
            }
            RefreshList();
        }

        #endregion Public Methods

        #region Public Properties

        [Browsable(false)]
        public ConfigurationContext Context { get; set; }

        /// <summary>
        /// Set by the hosting dialog and copied onto sets created with the New button. The list
        /// itself is loaded by Context.IntegrationName, not by this value.
        /// </summary>
        [Browsable(false)]
        public string IntegrationName { get; internal set; }

        [Browsable(false)]
        public ExpressionSetInfo SelectedExpressionSet
        {
            get
            {
                // GetSelectedExpressionSet indexes the first selected item, so it is only called
                // when a selection exists; with none, null is returned.
                if (m_list.SelectedItems.Count > 0)
                {
                    return GetSelectedExpressionSet();
                }
                return null;
            }
        }

        /// <summary>
        /// Set to true by each save or delete, and nothing in this class resets it. It therefore
        /// tells the host whether any write happened while the control was in use.
        /// </summary>
        [Browsable(false)]
        public bool ExpressionSetChanged { get; private set; }

        #endregion Public Properties

        #region Private Methods

        private void SaveExpressionSet(ExpressionSetInfo info)
        {
            // Stamps the current connection and company onto the set, overwriting whatever values
            // it carried, so imported and duplicated sets are saved under the context in use.
            info.ConnectionId = Context.ConnectionId;
            info.CompanyCode = Context.CompanyCode;
            Context.ExpressionsService.SaveExpressionSet(info);

            ExpressionSetChanged = true;
        }

        private void DeleteExpressionSet(ExpressionSetInfo info)
        {
            // Deletion is by Id only; the caller refreshes the list afterwards.
            Context.ExpressionsService.DeleteExpressionSet(info.Id);
            ExpressionSetChanged = true;
        }

        private void UpdateUI()
        {
            // Disable some items
            foreach (ToolStripItem tsi in this.toolBar.Items)
            {
                // A non-null Tag (true on New, Import and Refresh) decides alone, and a null Tag
                // falls back to whether a row is selected. For example, with no selection Edit
                // gets false while New stays true.
                tsi.Enabled = (bool)(tsi.Tag ?? m_list.SelectedItems.Count > 0);
            }
        }

        private void RefreshList()
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                // The setup is kept in m_expressionsSetSetup because the import handler checks it
                // for Id clashes.
                m_expressionsSetSetup = Context.ExpressionsService.GetExpressionSetSetup(Context.IntegrationName);

                // The list is rebuilt from scratch. With Sorting set to Ascending, rows are
                // ordered by their first column, the display name, rather than in service order.
                m_list.Items.Clear();
                foreach (var expSet in m_expressionsSetSetup.ExpressionSets)
                {
                    // Each set is fetched in full by Id, one service call per set, so the Tag
                    // holds the complete info that the selection helpers and the event return.
                    var info = Context.ExpressionsService.GetExpressionSet(expSet.Id);
                    var lvi = new ListViewItem(new[] { info.DisplayName, info.Description })
                    {
                        // Name keys the item by the Id string, and Tag carries the loaded info
                        // that GetExpressionExpressionSet casts back.
                        Name = info.Id.ToString(),
                        Tag = info
                    };
                    m_list.Items.Add(lvi);
                }
            }
            finally
            {
                // Runs even when loading throws, so the cursor resets and the toolbar state
                // matches whatever items were added before the failure; the exception still
                // reaches the caller.
                Cursor = Cursors.Default;
                UpdateUI();
            }
        }

        private void EditItem(ExpressionSetInfo info)
        {
            try
            {
                var dlg = new ExpressionsEditor(Context, info);
                // Only an OK result saves. What gets stored is the editor's ExpressionSet
                // property, not the info passed in.
                if (DialogResult.OK == dlg.ShowDialog(this))
                {
                    Cursor = Cursors.WaitCursor;
                    SaveExpressionSet(dlg.ExpressionSet);

                    RefreshList();
                }
            }
            catch (Exception ex)
            {
                // Failures are logged with event id 1001 and shown to the user instead of escaping
                // the event handler; the other handlers follow the same pattern.
                EventLogger.LogError(ex.Message, 1001, ex);
                InfoBox.Show(this, ex);
            }
            finally
            {
                Cursor = Cursors.Default;
                UpdateUI();
            }
        }

        private static ExpressionSetInfo GetExpressionExpressionSet(ListViewItem lvi)
        {
            return (ExpressionSetInfo)lvi.Tag;
        }

        private ExpressionSetInfo GetSelectedExpressionSet()
        {
            // Throws if nothing is selected, so callers check the count first or rely on the
            // toolbar disabling the button.
            return GetExpressionExpressionSet(m_list.SelectedItems[0]);
        }

        private ExpressionSetInfo GetSelectedExpressionNodes()
        {
            // Reloads the selected set from the service by Id instead of using the copy cached in
            // the item's Tag, so duplicate and export work on the currently stored data.
            return Context.ExpressionsService.GetExpressionSet(GetSelectedExpressionSet().Id);
        }

        #endregion Private Methods

        #region SelectedExpressionSetChanged handling

        public event SelectedExpressionSetChangedEventHandler SelectedExpressionSetChanged;

        private void OnSelectedExpressionSetChanged()
        {
            if (SelectedExpressionSetChanged != null)
            {
                // SelectedExpressionSet is null when the selection has just been cleared, and
                // handlers receive that null.
                SelectedExpressionSetChanged(this, new SelectedExpressionSetChangedEventArgs(SelectedExpressionSet));
            }
        }

        #endregion SelectedExpressionSetChanged handling

        #region Event handlers

        private void m_list_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndexChanged also fires on deselection, so this runs both with and without a
            // selected row.
            OnSelectedExpressionSetChanged();
            UpdateUI();
        }

        private void m_list_DoubleClick(object sender, EventArgs e)
        {
            // A double-click only edits when a row is selected, because m_edit_Click reads the
            // first selected item unconditionally.
            if (m_list.SelectedItems.Count > 0)
            {
                m_edit_Click(this, EventArgs.Empty);
            }
        }

        private void m_new_Click(object sender, EventArgs e)
        {
            // A new set starts with only IntegrationName filled in. The editor supplies the rest,
            // and SaveExpressionSet adds the connection and company.
            EditItem(new ExpressionSetInfo { IntegrationName = IntegrationName });
        }

        private void m_edit_Click(object sender, EventArgs e)
        {
            var ess = GetSelectedExpressionSet();
            // The editor gets a copy freshly loaded from the service rather than the object stored
            // in the item's Tag.
            var info = Context.ExpressionsService.GetExpressionSet(ess.Id);
            EditItem(info);
        }

        private void m_delete_Click(object sender, EventArgs e)
        {
            try
            {
                var info = GetSelectedExpressionSet();
                // The prompt is formatted with the set's display name; any answer other than Yes
                // leaves the set in place.
                if (DialogResult.Yes == MsgBox.QuestionBox(this, string.Format(Resources.ConfirmDeleteExpressionTree, info.DisplayName)))
                {
                    Cursor = Cursors.WaitCursor;
                    DeleteExpressionSet(info);
                    RefreshList();
                }
            }
            catch (Exception ex)
            {
                EventLogger.LogError(ex.Message, 1001, ex);
                InfoBox.Show(this, ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void m_duplicate_Click(object sender, EventArgs e)
        {
            try
            {
                if (DialogResult.Yes == MsgBox.QuestionBox(this, Resources.DuplicateExpressionTree))
                {
                    Cursor = Cursors.WaitCursor;

                    var info = GetSelectedExpressionNodes();
                    // The set is cloned from a reloaded copy, and the new Guid makes the save
                    // create a new set instead of overwriting the original.
                    var newInfo = info.Clone();
                    newInfo.Id = Guid.NewGuid();
                    // For example, Name "Sales" becomes "Sales - Copy"; only Name is changed here,
                    // and everything else comes from the clone.
                    newInfo.Name = info.Name + " - Copy";

                    SaveExpressionSet(newInfo);
                    RefreshList();
                }
            }
            catch (Exception ex)
            {
                EventLogger.LogError(ex.Message, 1001, ex);
                InfoBox.Show(this, ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void m_import_Click(object sender, EventArgs e)
        {
            try
            {
                var dlg = new OpenFileDialog
                {
                    DefaultExt = ".xml",
                    Filter = "Expressions files (*.xml)|*.xml|All files (*.*)|*.*",
                    Title = "Import"
                };
                if (DialogResult.OK == dlg.ShowDialog(this))
                {
                    Cursor = Cursors.WaitCursor;

                    ExpressionSetInfo info = null;
                    using (Stream stream = dlg.OpenFile())
                    {
                        // The file is read fully and closed before the duplicate check and the
                        // save.
                        info = XmlUtils.Deserialize<ExpressionSetInfo>(stream);
                    }
                    // Check for duplicates
                    var dupe = m_expressionsSetSetup.ExpressionSets.FirstOrDefault((set) => set.Id == info.Id);
                    // A clash is detected by Id against the setup cached by the last RefreshList.
                    // Yes keeps the Id so the save overwrites the existing set, No assigns a new
                    // Guid so the import is saved alongside it, and Cancel returns without saving
                    // while the finally block still restores the cursor.
                    if (dupe != null)
                    {
                        // Button2 makes No the default, so pressing Enter imports as a new set
                        // rather than overwriting.
                        var result = MsgBox.QuestionBox(this, string.Format(Resources.ConfirmOverwriteExpressionTree, dupe.DisplayName, Environment.NewLine),
                                                        MessageBoxButtons.YesNoCancel, MessageBoxDefaultButton.Button2);
                        if (DialogResult.Cancel == result)
                        {
                            return;
                        }
                        else if (DialogResult.No == result)
                        {
                            // Importing into a new tree
                            info.Id = Guid.NewGuid();
                        }
                    }

                    SaveExpressionSet(info);
                    RefreshList();
                }
            }
            catch (Exception ex)
            {
                EventLogger.LogError(ex.Message, 1001, ex);
                InfoBox.Show(this, ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void m_export_Click(object sender, EventArgs e)
        {
            try
            {
                var dlg = new SaveFileDialog
                {
                    DefaultExt = ".xml",
                    Filter = "Expressions files (*.xml)|*.xml|All files (*.*)|*.*",
                    FileName = GetSelectedExpressionSet().DisplayName + ".xml",
                    OverwritePrompt = true,
                    Title = "Export"
                };
                if (DialogResult.OK == dlg.ShowDialog(this))
                {
                    Cursor = Cursors.WaitCursor;

                    using (Stream stream = dlg.OpenFile())
                    {
                        // Serializes a copy reloaded from the service, not the object cached in
                        // the item's Tag.
                        XmlUtils.Serialize(GetSelectedExpressionNodes(), stream, null, null);
                    }
                }
            }
            catch (Exception ex)
            {
                EventLogger.LogError(ex.Message, 1001, ex);
                InfoBox.Show(this, ex);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void m_refresh_Click(object sender, EventArgs e)
        {
            RefreshList();
        }

        #endregion Event handlers

        #region Private Members

        /// <summary>
        /// Setup loaded by the last RefreshList and read by the import duplicate check; it is null
        /// until Populate has run.
        /// </summary>
        private ExpressionSetSetup m_expressionsSetSetup;

        #endregion Private Members
    }

    #region SelectedExpressionSetChanged handling

    /// <summary>
    /// Carries the set that is selected when the list selection changes, or null when the selection
    /// was cleared. Its constructor is internal, so only this assembly creates instances.
    /// </summary>
    public class SelectedExpressionSetChangedEventArgs : EventArgs
    {
        internal SelectedExpressionSetChangedEventArgs(ExpressionSetInfo node)
        {
            m_selectedExpressionSet = node;
        }

        public ExpressionSetInfo SelectedExpressionSet
        {
            get { return m_selectedExpressionSet; }
        }

        private readonly ExpressionSetInfo m_selectedExpressionSet;
    }

    #endregion SelectedExpressionSetChanged handling
}
