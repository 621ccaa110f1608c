/*
 * Lists the KPI sets of an integration in a single-selection list and lets the user create, edit,
 * delete, duplicate, import, export and reload them through the configuration context's KPI
 * service. RefreshList fetches the setup and then each set in full, and stores every set on its
 * list item's Tag. The toolbar's enabled state is recomputed from the selection after each refresh
 * and each selection change. Every change goes through SaveKpiSet or DeleteKpiSet, which set
 * KpiSetChanged, and is followed by a reload. Context must be set before Populate or any toolbar
 * action, and selection changes are published through SelectedKpiSetChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using WelraTro.Framework;
using WelraTro.Reporting;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Data;
using WelraTro.Toolkit.Forms;

namespace WelraTro.Controls.Configuration
{
    public partial class KPIControl : UserControl
    {

        #region Fields (2) 

        /// <summary>
        /// Setup last loaded by RefreshList; it is null until the first load. Import checks it to
        /// see whether the file's set id is already in use.
        /// </summary>
        private KpiSetSetup m_kpiSetSetup;

        #endregion Fields 

        #region Constructors (1) 

        public KPIControl()
        {
            InitializeComponent();

            m_new.Image = Resources.Img_document_new_16;
            m_edit.Image = Resources.Img_document_edit_16;
            m_delete.Image = Resources.Img_document_delete_16;
            m_duplicate.Image = Resources.documents;
            m_import.Image = Resources.Img_document_into_16;
            m_export.Image = Resources.document_out;
            m_refresh.Image = Resources.Img_refresh_16;

            // Set the Vista theme
            UIHelper.Vista.SetVistaTheme(m_list);

            // Set up context buttons
            m_new.Tag = m_import.Tag = m_refresh.Tag = true;
        }

        #endregion Constructors 

        #region Properties (6) 

        /// <summary>
        /// Supplies the KPI service and the integration name used for loading; it must be assigned
        /// before Populate, which throws otherwise.
        /// </summary>
        [Browsable(false)]
        public ConfigurationContext Context
        { get; set; }

        /// <summary>
        /// Set only from within this assembly and given to new sets and to the set editor, while
        /// loading the list uses Context.IntegrationName instead.
        /// </summary>
        [Browsable(false)]
        public string IntegrationName
        { get; internal set; }

        [Browsable(false)]
        public KpiSetInfo SelectedKpiSet
        {
            get
            {
                // The list allows one selection at most, so the first selected item is the
                // selected set; with none selected, null is returned.
                if (m_list.SelectedItems.Count > 0)
                {
                    return GetSelectedKpiSet();
                }
                else
                {
                    return null;
                }
            }
        }

        [Browsable(false)]
        public bool KpiSetChanged
        {
            // Set true by every save or delete and never reset in this class, so it tells the host
            // whether anything has changed since the control was created.
            get;
            private set;
        }

        #endregion Properties 
   
        #region Methods (27) 

        // Public Methods (1) 

        public void Populate()
        {
            if (Context == null)
            { throw new InvalidOperationException("Context not set"); }

            RefreshList();
        }

        // Private Methods (18) 

        private void SaveKpiSet(KpiSetInfo info)
        {
            // The flag is raised only after the service call returns, so a save that throws leaves
            // KpiSetChanged as it was.
            Context.KpiService.SaveKpiSet(info);
            KpiSetChanged = true;
        }

        private void DeleteKpiSet(KpiSetInfo info)
        {
            Context.KpiService.DeleteKpiSet(info.Id);
            KpiSetChanged = true;
        }

        private void UpdateUI()
        {
            foreach (ToolStripItem item in toolBar.Items)
            {
                // Items whose Tag is true (new, import and refresh, set in the constructor) are
                // always enabled. All others, separators included, have a null Tag and are enabled
                // only while a row is selected, which keeps handlers that read SelectedItems[0]
                // from running with nothing selected.
                item.Enabled = (bool)(item.Tag ?? (m_list.SelectedItems.Count > 0));
            }
        }

        private void RefreshList()
        {
            this.Cursor = Cursors.WaitCursor;

            try
            {
                // The setup supplies the set ids; each set is then fetched in full so its list
                // item carries the complete KpiSetInfo.
                m_kpiSetSetup = Context.KpiService.GetKpiSetSetup(Context.IntegrationName);

                m_list.Items.Clear();

                foreach (KpiSetInfo info in m_kpiSetSetup.KpiSets)
                {
                    KpiSetInfo fullInfo = Context.KpiService.GetKpiSet(info.Id);

                    ListViewItem lvi = new ListViewItem(new string[] { fullInfo.DisplayName, fullInfo.Description });
                    // Each item is keyed by set id and holds the full set in Tag, which GetKpiSet
                    // reads back; the list sorts rows by display name.
                    lvi.Name = fullInfo.Id.ToString();
                    lvi.Tag = fullInfo;
                    m_list.Items.Add(lvi);
                }
            }
            finally
            {
                // Runs even when loading fails, so the cursor and toolbar state are restored
                // before the exception reaches the caller.
                this.Cursor = Cursors.Default;
                UpdateUI();
            }
        }

        private void EditItem(KpiSetInfo info)
        {
            try
            {
                // The editor works on info; on OK its KpiSet is saved and the whole list is
                // reloaded, so the row shows what the service stored.
                KpiSetEditor dialog = new KpiSetEditor(Context, info, IntegrationName);

                if (DialogResult.OK == dialog.ShowDialog(this))
                {
                    this.Cursor = Cursors.WaitCursor;

                    SaveKpiSet(dialog.KpiSet);

                    RefreshList();
                }
            }
            catch (Exception ex)
            {
                // Failures in the dialog, the save or the reload are logged with event id 1001 and
                // shown to the user instead of leaving this handler.
                EventLogger.LogError(ex.Message, 1001, ex);
                InfoBox.Show(this, ex);
            }
            finally
            {
                this.Cursor = Cursors.Default;
                UpdateUI();
            }
        }

        private KpiSetInfo GetKpiSet(ListViewItem lvi)
        {
            return (KpiSetInfo)lvi.Tag;
        }

        private KpiSetInfo GetSelectedKpiSet()
        {
            // Requires a selection, because SelectedItems[0] throws when none exists.
            return GetKpiSet(m_list.SelectedItems[0]);
        }

        private KpiSetInfo GetSelectedKpiNodes()
        {
            // Reads the set again from the service by id instead of using the copy cached on the
            // list item at the last refresh.
            return Context.KpiService.GetKpiSet(GetSelectedKpiSet().Id);
        }

        private void OnSelectedKpiSetChanged()
        {
            if (SelectedKpiSetChanged != null)
            {
                // SelectedKpiSet is null when the selection was cleared, so handlers receive null
                // in that case.
                SelectedKpiSetChanged(this, new SelectedKpiSetChangedEventArgs(SelectedKpiSet));
            }
        }

        private void m_list_SelectedIndexChanged(object sender, EventArgs e)
        {
            OnSelectedKpiSetChanged();
            UpdateUI();
        }

        private void m_list_DoubleClick(object sender, EventArgs e)
        {
            if (m_list.SelectedItems.Count > 0)
            {
                // A double-click reuses the edit button's path, but only when a row is selected.
                m_edit_Click(this, EventArgs.Empty);
            }
        }

        private void m_new_Click(object sender, EventArgs e)
        {
            // A new set starts empty except for this control's integration name, and it reaches
            // the service only if the editor is closed with OK.
            EditItem(new KpiSetInfo() { IntegrationName = IntegrationName });
        }

        private void m_edit_Click(object sender, EventArgs e)
        {
            KpiSetInfo info = GetSelectedKpiSet();
            // The editor receives a freshly loaded set rather than the one stored on the list
            // item.
            KpiSetInfo fullInfo = Context.KpiService.GetKpiSet(info.Id);
            EditItem(fullInfo);
        }

        private void m_delete_Click(object sender, EventArgs e)
        {
            try
            {
                KpiSetInfo info = GetSelectedKpiSet();

                // Deletion happens only on a Yes answer; the confirmation text includes the set's
                // display name.
                if (DialogResult.Yes == MsgBox.QuestionBox(this,
                    string.Format(WelraTro.Framework.Resources.ConfirmDeleteExpressionTree, info.DisplayName)))
                {
                    this.Cursor = Cursors.WaitCursor;

                    DeleteKpiSet(info);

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
                this.Cursor = Cursors.Default;
            }
        }

        private void m_duplicate_Click(object sender, EventArgs e)
        {
            try
            {
                if (DialogResult.Yes == MsgBox.QuestionBox(this,
                    WelraTro.Framework.Resources.DuplicateExpressionTree))
                {
                    this.Cursor = Cursors.WaitCursor;

                    KpiSetInfo original = GetSelectedKpiNodes();
                    // The clone gets a new id so saving adds a second set instead of overwriting
                    // the original; a set named Sales is saved as Sales - Copy.
                    KpiSetInfo copy = original.Clone();
                    copy.Id = Guid.NewGuid();
                    copy.Name = original.Name + " - Copy";

                    SaveKpiSet(copy);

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
                this.Cursor = Cursors.Default;
            }
        }

        private void m_import_Click(object sender, EventArgs e)
        {
            try
            {
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.DefaultExt = ".xml";
                dialog.Filter = "Expressions files (*.xml)|*.xml|All files (*.*)|*.*";
                dialog.Title = "Import";

                if (DialogResult.OK == dialog.ShowDialog(this))
                {
                    this.Cursor = Cursors.WaitCursor;

                    KpiSetInfo info = null;

                    using (System.IO.Stream stream = dialog.OpenFile())
                    {
                        info = XmlUtils.Deserialize<KpiSetInfo>(stream);
                    }

                    // Matching is against the setup from the last refresh and uses the id only;
                    // names are not compared. With no match, the imported set is saved as is under
                    // its own id.
                    KpiSetInfo existing = m_kpiSetSetup.KpiSets.FirstOrDefault(set => set.Id == info.Id);

                    #region Merge Resolution

                    if (existing != null)
                    {
                        // Yes merges into the existing set, No imports the file as a separate set
                        // with a new id, and Cancel stops; No is the default button.
                        DialogResult result = MsgBox.QuestionBox(
                            this,
                            string.Format(WelraTro.Framework.Resources.ConfirmMergeKpiSet, existing.Name, Environment.NewLine),
                            MessageBoxButtons.YesNoCancel, MessageBoxDefaultButton.Button2);

                        // Returning here still runs the finally block, which restores the cursor.
                        if (result == DialogResult.Cancel)
                            { return; }
                        
                        if (result == DialogResult.No)
                        {
                            info.Id = Guid.NewGuid();
                        }

                        if (result == DialogResult.Yes)
                        {
                            // The merge works on the set freshly loaded from the service, not on
                            // the setup's cached entry.
                            existing = Context.KpiService.GetKpiSet(info.Id);

                            // An imported KPI counts as unchanged when some existing KPI has its
                            // name, or its name plus _2, with the same Measure and Formula, and
                            // either neither has a default expression set or both have ones with
                            // equal Id and Name. Unchanged KPIs are not added.
                            KpiNode[] unchangedKpis = info.Kpis.OfType<KpiNode>().Where(k => existing.Kpis.OfType<KpiNode>().Any(existing_kpi =>
                                {
                                    if (k.Name == existing_kpi.Name || k.Name + "_2" == existing_kpi.Name)
                                        if (k.Measure == existing_kpi.Measure && k.Formula == existing_kpi.Formula)
                                            return (k.DefaultExpressionSet == null && existing_kpi.DefaultExpressionSet == null ||
                                                (k.DefaultExpressionSet != null && existing_kpi.DefaultExpressionSet != null &&
                                                k.DefaultExpressionSet.Id == existing_kpi.DefaultExpressionSet.Id && k.DefaultExpressionSet.Name == existing_kpi.DefaultExpressionSet.Name));
                                    
                                    return false;
                                })).ToArray();

                            // KPIs whose name does not occur in the existing set are added under
                            // their own name.
                            KpiNode[] newKpis = info.Kpis.OfType<KpiNode>().Where(k => !existing.Kpis.OfType<KpiNode>().Any(existing_kpi => k.Name == existing_kpi.Name)).ToArray();

                            // Conflicts share a name with an existing KPI but are not unchanged.
                            // The unchanged test goes by name, so if the existing set holds a
                            // different A and an A_2 identical to the imported A, the imported A
                            // is treated as unchanged and skipped.
                            List<KpiNode> conflictedKpis = info.Kpis.OfType<KpiNode>().Where(k => existing.Kpis.OfType<KpiNode>().Any(existing_kpi => k.Name == existing_kpi.Name) &&
                                !unchangedKpis.Any(unchanged_kpi => k.Name == unchanged_kpi.Name)).ToList();

                            conflictedKpis.ForEach(k =>
                                {
                                    // Picks the lowest free suffix from 2 upward: with Margin and
                                    // Margin_2 already present, an imported Margin becomes
                                    // Margin_3.
                                    int suffix = 2;
                                    while (existing.Kpis.OfType<KpiNode>().Any(existingKpi => existingKpi.Name == k.Name + "_" + suffix))
                                        { suffix++; }
                                    k.Name = k.Name + "_" + suffix;
                                });

                            // Existing KPIs are kept as they are and only new and renamed imports
                            // are appended. The imported set's other fields are dropped, because
                            // the existing set is what gets saved.
                            existing.Kpis.AddRange(newKpis.Union(conflictedKpis));
                            info = existing;
                        }
                    }
                    #endregion

                    SaveKpiSet(info);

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
                this.Cursor = Cursors.Default;
            }
        }

        private void m_export_Click(object sender, EventArgs e)
        {
            try
            {
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.DefaultExt = ".xml";
                dialog.Filter = "Expressions files (*.xml)|*.xml|All files (*.*)|*.*";
                // The suggested file name is the selected set's display name plus .xml.
                dialog.FileName = GetSelectedKpiSet().DisplayName + ".xml";
                dialog.OverwritePrompt = true;
                dialog.Title = "Export";

                if (DialogResult.OK == dialog.ShowDialog(this))
                {
                    this.Cursor = Cursors.WaitCursor;

                    using (System.IO.Stream stream = dialog.OpenFile())
                    {
                        // Exports the set as currently stored by the service, not the list item's
                        // copy.
                        XmlUtils.Serialize(GetSelectedKpiNodes(), stream);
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
                this.Cursor = Cursors.Default;
            }
        }

        private void m_refresh_Click(object sender, EventArgs e)
        {
            // Reloads the setup and every set from the service and rebuilds the list.
            RefreshList();
        }
        #endregion Methods 

        #region Events

        public event SelectedKpiSetChangedEventHandler SelectedKpiSetChanged;

        #endregion Events

    }

    #region Event Arguments
    /// <summary>
    /// Carries the set selected in KPIControl when the event is raised, or null when nothing is
    /// selected; only this assembly can create it.
    /// </summary>
    public class SelectedKpiSetChangedEventArgs : EventArgs
    {
        private KpiSetInfo m_selectedExpressionSet;

        public KpiSetInfo SelectedKpiSet
        {
            get { return this.m_selectedExpressionSet; }
        }

        internal SelectedKpiSetChangedEventArgs(KpiSetInfo node)
        {
            this.m_selectedExpressionSet = node;
        }
    }
    #endregion
}
