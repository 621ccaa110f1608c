// Stand-in for Excel's main window: ribbon, formula bar, a grid per worksheet with sheet tabs, task panes and popup menus.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Excel;
using Microsoft.Office.Tools.Ribbon;
using XlApp = Microsoft.Office.Interop.Excel.Application;

namespace ExcelHost
{
    /// <summary>
    /// Mimics Excel's window with WinForms controls: most user actions run through Guard, which
    /// shows any exception in a message box and then calls RefreshView, and a 700 ms timer calls
    /// RefreshView too, which rebuilds the sheet tabs, grid size and task panes from the workbook
    /// model. Changes the add-in makes through the object model therefore appear only at the next
    /// refresh, where Excel shows them at once unless ScreenUpdating is off.
    /// </summary>
    internal class HostForm : Form
    {
        readonly XlApp m_app;
        readonly ApplicationFactory m_factory;
        readonly TabControl m_ribbon = new TabControl { Dock = DockStyle.Top, Height = 110 };
        /// <summary>
        /// Only shows the active cell's address, where Excel's name box can also be typed into to
        /// go to a range or name.
        /// </summary>
        readonly TextBox m_nameBox = new TextBox { ReadOnly = true, Width = 90, Dock = DockStyle.Left };
        readonly TextBox m_formulaBox = new TextBox { Dock = DockStyle.Fill };
        /// <summary>
        /// Cells cannot be edited in place, and a double-click only moves focus to the formula bar,
        /// where Excel edits inside the cell; a click on a column header selects no column, since
        /// the grid's default selection mode selects whole rows only.
        /// </summary>
        readonly DataGridView m_grid = new DataGridView { Dock = DockStyle.Fill, VirtualMode = true, ReadOnly = true, AllowUserToAddRows = false, RowHeadersWidth = 56 };
        readonly TabControl m_sheetTabs = new TabControl { Dock = DockStyle.Bottom, Height = 24, Alignment = TabAlignment.Bottom };
        readonly Panel m_content = new Panel { Dock = DockStyle.Fill };
        readonly ToolStripMenuItem m_windowMenu = new ToolStripMenuItem("&Window");
        readonly Dictionary<CustomTaskPane, Control> m_paneHosts = new Dictionary<CustomTaskPane, Control>();
        readonly Timer m_timer = new Timer { Interval = 700 };
        bool m_syncing;

        public HostForm(XlApp app, ApplicationFactory factory)
        {
            m_app = app;
            m_factory = factory;
            Text = "ExcelHost";
            Size = new Size(1200, 800);
            var menu = new MenuStrip();
            var file = new ToolStripMenuItem("&File");
            file.DropDownItems.Add(new ToolStripMenuItem("&New", null, (s, e) => Guard(() => m_app.Workbooks.Add()), Keys.Control | Keys.N));
            file.DropDownItems.Add(new ToolStripMenuItem("&Open...", null, (s, e) => OpenDialog(), Keys.Control | Keys.O));
            file.DropDownItems.Add(new ToolStripMenuItem("&Save", null, (s, e) => Guard(() => Save(false)), Keys.Control | Keys.S));
            file.DropDownItems.Add(new ToolStripMenuItem("Save &As...", null, (s, e) => Guard(() => Save(true))));
            file.DropDownItems.Add(new ToolStripMenuItem("&Close", null, (s, e) => Guard(() => m_app.ActiveWorkbook?.Close()), Keys.Control | Keys.W));
            file.DropDownItems.Add(new ToolStripMenuItem("E&xit", null, (s, e) => Close()));
            menu.Items.Add(file);
            menu.Items.Add(m_windowMenu);
            m_windowMenu.DropDownOpening += (s, e) => FillWindowMenu();
            var formulaBar = new Panel { Dock = DockStyle.Top, Height = 24 };
            formulaBar.Controls.Add(m_formulaBox);
            formulaBar.Controls.Add(m_nameBox);
            // Only Enter writes the box into the active cell, where Excel also commits on Tab.
            m_formulaBox.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) { e.SuppressKeyPress = true; Guard(CommitFormula); } };
            m_content.Controls.Add(m_grid);
            Controls.Add(m_content);
            Controls.Add(m_sheetTabs);
            Controls.Add(formulaBar);
            Controls.Add(m_ribbon);
            Controls.Add(menu);
            MainMenuStrip = menu;
            m_ribbon.Visible = false;

            // Shows the raw Value as text with no number format applied, where Excel shows the
            // cell's formatted text.
            m_grid.CellValueNeeded += (s, e) => e.Value = Convert.ToString(Sheet?.Range[Cell(e.RowIndex, e.ColumnIndex)].Value);
            m_grid.SelectionChanged += (s, e) => Guard(SelectionChanged);
            m_grid.CellMouseDown += (s, e) => Guard(() => CellMouseDown(e));
            m_grid.CellDoubleClick += (s, e) => m_formulaBox.Focus();
            // Excel writes text dropped on a cell into that cell, as if typed there.
            m_grid.AllowDrop = true;
            m_grid.DragOver += (s, e) => e.Effect = e.Data.GetDataPresent(DataFormats.Text) ? DragDropEffects.Copy : DragDropEffects.None;
            m_grid.DragDrop += (s, e) => Guard(() => DropText(e));
            // Tabs rebuilt by RefreshView itself raise this too: those are skipped, or the view refreshes itself without end.
            m_sheetTabs.SelectedIndexChanged += (s, e) => { if (!m_syncing) Guard(() => { if (m_sheetTabs.SelectedTab?.Tag is Worksheet ws) ws.Activate(); }); };
            // Opens the Ply menu without activating the tab under the pointer, unlike Excel.
            m_sheetTabs.MouseUp += (s, e) => { if (e.Button == MouseButtons.Right) ShowMenu(m_sheetTabs, e.Location, "Ply"); };
            m_timer.Tick += (s, e) => RefreshView();
            m_timer.Start();
            Activated += (s, e) => Guard(() => m_app.ActiveWorkbook?.Activate());
        }

        public object AddIn { get; set; }

        Worksheet Sheet => m_app.ActiveWorkbook?.ActiveSheet as Worksheet;

        static string Cell(int row, int column) => ColumnName(column + 1) + (row + 1);

        static string ColumnName(int column)
        {
            var name = string.Empty;
            for (; column > 0; column = (column - 1) / 26)
                name = (char)('A' + (column - 1) % 26) + name;
            return name;
        }

        void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "ExcelHost");
            }
            RefreshView();
        }

        public void Open(string file) => Guard(() => m_app.Workbooks.Open(System.IO.Path.GetFullPath(file)));

        void OpenDialog()
        {
            using (var dialog = new OpenFileDialog())
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    Open(dialog.FileName);
        }

        void Save(bool saveAs)
        {
            var wb = m_app.ActiveWorkbook;
            if (wb == null)
                return;
            if (!saveAs && wb.Path.Length > 0)
            {
                wb.Save();
                return;
            }
            if (m_app.OnBeforeSave(wb, true))
                return;
            if (m_app.GetSaveAsFilename(wb.FullName, "Workbook,*.xlsx,All files,*.*") is string name)
            {
                bool events = m_app.EnableEvents;
                m_app.EnableEvents = false;
                try
                {
                    wb.SaveAs(name);
                }
                finally
                {
                    m_app.EnableEvents = events;
                }
            }
        }

        void CommitFormula()
        {
            var ws = Sheet;
            if (ws == null)
                return;
            ws.ActiveCell.Formula = m_formulaBox.Text;
            m_grid.Invalidate();
        }

        void SelectionChanged()
        {
            var ws = Sheet;
            if (ws == null || m_syncing || m_grid.SelectedCells.Count == 0)
                return;
            var cells = m_grid.SelectedCells.Cast<DataGridViewCell>().ToList();
            var address = Cell(cells.Min(c => c.RowIndex), cells.Min(c => c.ColumnIndex)) + ":" + Cell(cells.Max(c => c.RowIndex), cells.Max(c => c.ColumnIndex));
            // A click on a row header selects whole rows, as in Excel.
            if (m_grid.SelectedRows.Count > 0)
                address = (cells.Min(c => c.RowIndex) + 1) + ":" + (cells.Max(c => c.RowIndex) + 1);
            var current = m_grid.CurrentCell;
            ws.Range[address].Select();
            if (current != null && current.Selected)
                ws.Range[Cell(current.RowIndex, current.ColumnIndex)].Activate();
            m_nameBox.Text = ws.ActiveCell.Address[false, false];
            m_formulaBox.Text = Convert.ToString(ws.ActiveCell.Formula);
        }

        void DropText(DragEventArgs e)
        {
            var at = m_grid.PointToClient(new Point(e.X, e.Y));
            var hit = m_grid.HitTest(at.X, at.Y);
            var ws = Sheet;
            if (ws == null || hit.RowIndex < 0 || hit.ColumnIndex < 0)
                return;
            m_grid.ClearSelection();
            m_grid.CurrentCell = m_grid[hit.ColumnIndex, hit.RowIndex];
            ws.ActiveCell.Formula = (string)e.Data.GetData(DataFormats.Text);
            m_formulaBox.Text = Convert.ToString(ws.ActiveCell.Formula);
            m_grid.Invalidate();
        }

        void CellMouseDown(DataGridViewCellMouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right || e.RowIndex < 0 || e.ColumnIndex < 0)
                return;
            if (!m_grid[e.ColumnIndex, e.RowIndex].Selected)
            {
                m_grid.ClearSelection();
                m_grid.CurrentCell = m_grid[e.ColumnIndex, e.RowIndex];
            }
            var ws = Sheet;
            if (ws != null && !m_app.OnSheetBeforeRightClick(ws, (Range)ws.Selection))
                ShowMenu(m_grid, m_grid.PointToClient(Cursor.Position), "Cell");
        }

        void ShowMenu(Control owner, Point at, string barName)
        {
            var menu = new ContextMenuStrip();
            AddItems(menu.Items, m_app.CommandBars[barName].Controls);
            if (menu.Items.Count > 0)
                menu.Show(owner, at);
        }

        void AddItems(ToolStripItemCollection items, CommandBarControls controls)
        {
            foreach (CommandBarControl control in controls)
            {
                if (!control.Visible)
                    continue;
                if (control.BeginGroup && items.Count > 0)
                    items.Add(new ToolStripSeparator());
                var item = new ToolStripMenuItem(control.Caption ?? control.Tag) { Enabled = control.Enabled };
                // Controls other than popups and buttons, such as combo boxes, become items that
                // do nothing when clicked, where Office shows them as edit or drop-down fields.
                if (control is CommandBarPopup popup)
                    AddItems(item.DropDownItems, popup.Controls);
                else if (control is CommandBarButton button)
                    item.Click += (s, e) => Guard(button.Execute);
                items.Add(item);
            }
        }

        void FillWindowMenu()
        {
            m_windowMenu.DropDownItems.Clear();
            foreach (Workbook wb in m_app.Workbooks)
            {
                var book = wb;
                m_windowMenu.DropDownItems.Add(new ToolStripMenuItem(wb.Name, null, (s, e) => Guard(book.Activate)) { Checked = wb == m_app.ActiveWorkbook });
            }
        }

        public void AddRibbon(RibbonBase ribbon)
        {
            foreach (var tab in ribbon.Tabs)
            {
                // Each ribbon tab becomes a new page, whatever its Visible value, where Office
                // hides invisible tabs and merges groups into a built-in tab that a ribbon tab
                // names.
                var page = new TabPage(tab.Label ?? tab.Name);
                var flow = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false };
                page.Controls.Add(flow);
                tab.Changed += (s, e) => page.Text = tab.Label ?? tab.Name;
                foreach (var group in tab.Groups)
                {
                    var box = new GroupBox { Text = group.Label ?? group.Name, AutoSize = true, Height = 80 };
                    var items = new FlowLayoutPanel { Location = new Point(3, 16), AutoSize = true, WrapContents = false };
                    box.Controls.Add(items);
                    foreach (var control in group.Items)
                        items.Controls.Add(RibbonControl(control));
                    group.Changed += (s, e) => box.Visible = group.Visible;
                    box.Visible = group.Visible;
                    flow.Controls.Add(box);
                }
                m_ribbon.TabPages.Add(page);
            }
            m_ribbon.Visible = true;
        }

        Control RibbonControl(RibbonControl control)
        {
            Control result;
            if (control is RibbonToggleButton toggle)
            {
                var box = new CheckBox { Appearance = Appearance.Button, AutoCheck = false };
                box.Click += (s, e) => Guard(toggle.PerformClick);
                toggle.Changed += (s, e) => box.Checked = toggle.Checked;
                result = box;
            }
            else if (control is RibbonButton button)
            {
                var b = new Button();
                b.Click += (s, e) => Guard(button.PerformClick);
                result = b;
            }
            else
                result = new Label { Width = control is RibbonSeparator ? 6 : 20 };
            result.AutoSize = true;
            result.MinimumSize = new Size(0, 48);
            EventHandler update = (s, e) =>
            {
                result.Text = control is RibbonSeparator || !control.ShowLabel ? string.Empty : control.Label ?? control.Name;
                result.Enabled = control.Enabled;
                result.Visible = control.Visible;
                if (control.Image != null && control.ShowImage && !(result is Label))
                {
                    result.Tag = new Bitmap(control.Image, 16, 16);
                    ((ButtonBase)result).Image = (Image)result.Tag;
                    ((ButtonBase)result).TextImageRelation = TextImageRelation.ImageAboveText;
                }
            };
            control.Changed += update;
            update(null, EventArgs.Empty);
            return result;
        }

        void RefreshView()
        {
            var wb = m_app.ActiveWorkbook;
            Text = (wb == null ? string.Empty : wb.Name + (wb.Saved ? string.Empty : " *") + " - ") + "ExcelHost";
            m_syncing = true;
            try
            {
                var sheets = wb == null ? new List<object>() : wb.Sheets.Cast<object>().Where(s => !(s is Worksheet w) || w.Visible == XlSheetVisibility.xlSheetVisible).ToList();
                if (!m_sheetTabs.TabPages.Cast<TabPage>().Select(p => p.Tag).SequenceEqual(sheets)
                    || m_sheetTabs.TabPages.Cast<TabPage>().Any(p => p.Text != (string)((dynamic)p.Tag).Name))
                {
                    m_sheetTabs.TabPages.Clear();
                    foreach (var sheet in sheets)
                        m_sheetTabs.TabPages.Add(new TabPage((string)((dynamic)sheet).Name) { Tag = sheet });
                }
                var active = wb?.ActiveSheet as object;
                var page = m_sheetTabs.TabPages.Cast<TabPage>().FirstOrDefault(p => p.Tag == active);
                if (page != null && m_sheetTabs.SelectedTab != page)
                    m_sheetTabs.SelectedTab = page;
                var ws = Sheet;
                m_grid.Visible = ws != null;
                if (ws != null)
                {
                    var used = ws.UsedRange;
                    // Shows only the used range plus a margin, at least 26 columns by 100 rows;
                    // for example, A1:C150 gives 1 + 150 + 20 = 171 rows and 1 + 3 + 5 = 9
                    // columns, which is raised to 26.
                    int columns = Math.Max(26, used.Column + used.Columns.Count + 5), rows = Math.Max(100, used.Row + used.Rows.Count + 20);
                    if (m_grid.ColumnCount != columns)
                    {
                        m_grid.ColumnCount = columns;
                        for (int c = 0; c < columns; c++)
                            m_grid.Columns[c].HeaderText = ColumnName(c + 1);
                    }
                    if (m_grid.RowCount != rows)
                    {
                        m_grid.RowCount = rows;
                        for (int r = 0; r < rows; r++)
                            m_grid.Rows[r].HeaderCell.Value = (r + 1).ToString();
                    }
                    m_grid.Invalidate();
                }
                LayoutPanes(wb?.Windows[1]);
                // A workbook window's handle belongs to this form, so what the add-in shows over Excel's window is shown over this one.
                foreach (Workbook book in m_app.Workbooks)
                    if (Control.FromHandle(new IntPtr(book.Windows[1].Hwnd)) is Control window && window.Parent == null)
                    {
                        window.Visible = false;
                        Controls.Add(window);
                    }
            }
            finally
            {
                m_syncing = false;
            }
        }

        void LayoutPanes(Microsoft.Office.Interop.Excel.Window window)
        {
            foreach (var pane in m_factory.TaskPanes ?? Enumerable.Empty<CustomTaskPane>())
            {
                bool show = pane.Visible && pane.Window == window;
                bool floating = pane.DockPosition == MsoCTPDockPosition.msoCTPDockPositionFloating;
                Control host;
                if (m_paneHosts.TryGetValue(pane, out host) && (host is Form) != floating)
                {
                    host.Controls.Remove(pane.Control);
                    host.Dispose();
                    m_paneHosts.Remove(pane);
                    host = null;
                }
                if (host == null && !show)
                    continue;
                if (host == null)
                {
                    host = floating ? (Control)new Form { Text = pane.Title, FormBorderStyle = FormBorderStyle.SizableToolWindow, ClientSize = new Size(pane.Width, pane.Height), ShowInTaskbar = false, Owner = this,
                        StartPosition = FormStartPosition.Manual, Location = new Point(Left + Math.Max(0, (Width - pane.Width) / 2), Top + 150) }
                        : new GroupBox { Text = pane.Title, Width = pane.Width };
                    pane.Control.Dock = DockStyle.Fill;
                    host.Controls.Add(pane.Control);
                    if (host is Form f)
                        f.FormClosing += (s, e) => { e.Cancel = true; pane.Visible = false; };
                    else
                        m_content.Controls.Add(host);
                    m_paneHosts[pane] = host;
                }
                // Top and bottom docking both end up on the right, because only left is told
                // apart.
                if (!floating)
                    host.Dock = pane.DockPosition == MsoCTPDockPosition.msoCTPDockPositionLeft ? DockStyle.Left : DockStyle.Right;
                host.Visible = show;
            }
            foreach (var gone in m_paneHosts.Keys.Where(p => !(m_factory.TaskPanes ?? Enumerable.Empty<CustomTaskPane>()).Contains(p)).ToList())
            {
                m_paneHosts[gone].Dispose();
                m_paneHosts.Remove(gone);
            }
            m_grid.BringToFront();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            foreach (Workbook wb in m_app.Workbooks)
                wb.Close();
            if (m_app.Workbooks.Count > 0)
            {
                e.Cancel = true;
                return;
            }
            m_timer.Stop();
            if (AddIn != null)
                Program.Call(AddIn, "OnShutdown");
            base.OnFormClosing(e);
        }
    }
}
