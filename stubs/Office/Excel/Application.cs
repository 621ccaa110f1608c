// Stand-in for Microsoft.Office.Interop.Excel.Application: an in-memory Excel with workbooks, windows, events and add-in registries.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
    public delegate void AppEvents_WorkbookOpenEventHandler(Workbook Wb);
    public delegate void AppEvents_WorkbookActivateEventHandler(Workbook Wb);
    public delegate void AppEvents_WorkbookDeactivateEventHandler(Workbook Wb);
    public delegate void AppEvents_WorkbookBeforeSaveEventHandler(Workbook Wb, bool SaveAsUI, ref bool Cancel);
    public delegate void AppEvents_WorkbookBeforeCloseEventHandler(Workbook Wb, ref bool Cancel);
    public delegate void AppEvents_SheetActivateEventHandler(object Sh);
    public delegate void AppEvents_SheetBeforeDeleteEventHandler(object Sh);
    public delegate void AppEvents_SheetSelectionChangeEventHandler(object Sh, Range Target);
    public delegate void AppEvents_SheetChangeEventHandler(object Sh, Range Target);
    public delegate void AppEvents_SheetBeforeRightClickEventHandler(object Sh, Range Target, ref bool Cancel);

    public interface AppEvents_Event
    {
        event AppEvents_WorkbookOpenEventHandler WorkbookOpen;
        event AppEvents_WorkbookActivateEventHandler WorkbookActivate;
        event AppEvents_WorkbookDeactivateEventHandler WorkbookDeactivate;
        event AppEvents_WorkbookBeforeSaveEventHandler WorkbookBeforeSave;
        event AppEvents_WorkbookBeforeCloseEventHandler WorkbookBeforeClose;
        event AppEvents_SheetActivateEventHandler SheetActivate;
        event AppEvents_SheetBeforeDeleteEventHandler SheetBeforeDelete;
        event AppEvents_SheetSelectionChangeEventHandler SheetSelectionChange;
        event AppEvents_SheetChangeEventHandler SheetChange;
        event AppEvents_SheetBeforeRightClickEventHandler SheetBeforeRightClick;
    }

    public enum XlApplicationInternational { xlListSeparator = 5, xlDecimalSeparator = 3 }
    public enum XlMousePointer { xlDefault = -4143, xlIBeam = 3, xlNorthwestArrow = 1, xlWait = 2 }
    public enum XlCalculation { xlCalculationAutomatic = -4105, xlCalculationManual = -4135, xlCalculationSemiautomatic = 2 }
    public enum XlCommentDisplayMode { xlNoIndicator = 0, xlCommentIndicatorOnly = -1, xlCommentAndIndicator = 1 }

    public class Application : AppEvents_Event
    {
        static int s_nextHwnd = 0x1000;
        readonly int m_hwnd = NextHwnd();

        // A host with real windows hands out their handles, so that dialogs owned by a workbook's window find that window.
        public static Func<int> WindowHandles;

        internal static int NextHwnd() => WindowHandles?.Invoke() ?? System.Threading.Interlocked.Increment(ref s_nextHwnd);

        public Application()
        {
            Workbooks = new Workbooks(this);
            AddIns = new AddIns(this);
            CommandBars = new CommandBars("Cell", "Cell", "List Range Popup", "List Range Layout Popup", "Ply");
        }

        public event AppEvents_WorkbookOpenEventHandler WorkbookOpen;
        public event AppEvents_WorkbookActivateEventHandler WorkbookActivate;
        public event AppEvents_WorkbookDeactivateEventHandler WorkbookDeactivate;
        public event AppEvents_WorkbookBeforeSaveEventHandler WorkbookBeforeSave;
        public event AppEvents_WorkbookBeforeCloseEventHandler WorkbookBeforeClose;
        public event AppEvents_SheetActivateEventHandler SheetActivate;
        public event AppEvents_SheetBeforeDeleteEventHandler SheetBeforeDelete;
        public event AppEvents_SheetSelectionChangeEventHandler SheetSelectionChange;
        public event AppEvents_SheetChangeEventHandler SheetChange;
        public event AppEvents_SheetBeforeRightClickEventHandler SheetBeforeRightClick;

        public string Version { get; set; } = "16.0";
        public string UserName { get; set; } = Environment.UserName;
        public Workbooks Workbooks { get; }
        public AddIns AddIns { get; }
        public COMAddIns COMAddIns { get; } = new COMAddIns();
        public CommandBars CommandBars { get; }
        public bool EnableEvents { get; set; } = true;
        public bool Interactive { get; set; } = true;
        public bool ScreenUpdating { get; set; } = true;
        public bool DisplayAlerts { get; set; } = true;
        public bool Visible { get; set; } = true;
        public XlCutCopyMode CutCopyMode { get; set; } = 0;
        public XlMousePointer Cursor { get; set; } = XlMousePointer.xlDefault;
        public XlCalculation Calculation { get; set; } = XlCalculation.xlCalculationAutomatic;
        public XlCommentDisplayMode DisplayCommentIndicator { get; set; } = XlCommentDisplayMode.xlCommentIndicatorOnly;
        public string ListSeparator { get; set; } = ",";
        public Workbook ActiveWorkbook { get; private set; }
        public Window ActiveWindow => ActiveWorkbook?.Windows[1];
        public int Hwnd => ActiveWindow?.Hwnd ?? m_hwnd;
        public dynamic ActiveSheet => ActiveWorkbook?.ActiveSheet;
        public Range ActiveCell => (ActiveWorkbook?.ActiveSheet as Worksheet)?.ActiveCell;
        public dynamic Selection => (ActiveWorkbook?.ActiveSheet as Worksheet)?.Selection;
        public Windows Windows => new Windows(Workbooks.Cast<Workbook>().Select(w => w.Windows[1]));

        public IndexedProperty<object> International => new IndexedProperty<object>(a =>
            (XlApplicationInternational)a[0] == XlApplicationInternational.xlListSeparator ? ListSeparator : (object)".");

        public Range Union(Range Arg1, Range Arg2, params object[] args) => Range.Combine(new[] { Arg1, Arg2 }.Concat(args.OfType<Range>()));

        public Range Intersect(Range Arg1, Range Arg2, params object[] args) =>
            args.OfType<Range>().Aggregate(Arg1.IntersectWith(Arg2), (r, x) => r?.IntersectWith(x));

        public object Run(object Macro = null, params object[] args) => null;

        public void SendKeys(object Keys, object Wait = null) { }

        public void CalculateFull()
        {
            foreach (Workbook wb in Workbooks)
                wb.Calculate();
        }

        public object GetSaveAsFilename(object InitialFilename = null, object FileFilter = null, object FilterIndex = null, object Title = null, object ButtonText = null)
        {
            var parts = (FileFilter as string ?? "All files,*.*").Split(',');
            using (var dialog = new SaveFileDialog { FileName = InitialFilename as string ?? string.Empty })
            {
                dialog.Filter = string.Join("|", parts);
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : (object)false;
            }
        }

        internal bool Raise(Delegate handler, params object[] args)
        {
            if (handler == null || !EnableEvents)
                return false;
            try
            {
                handler.DynamicInvoke(args);
            }
            catch (System.Reflection.TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
            return true;
        }

        internal bool RaiseCancel(Delegate handler, object[] args)
        {
            if (!Raise(handler, args))
                return false;
            return (bool)args[args.Length - 1];
        }

        internal void OnWorkbookOpen(Workbook wb) => Raise(WorkbookOpen, wb);
        public bool OnBeforeSave(Workbook wb, bool saveAsUI) => RaiseCancel(WorkbookBeforeSave, new object[] { wb, saveAsUI, false });
        internal bool OnBeforeClose(Workbook wb) => RaiseCancel(WorkbookBeforeClose, new object[] { wb, false });
        internal void OnSheetActivate(object sheet) => Raise(SheetActivate, sheet);
        internal void OnSheetBeforeDelete(object sheet) => Raise(SheetBeforeDelete, sheet);
        internal void OnSheetChange(Worksheet sheet, Range target) => Raise(SheetChange, sheet, target);
        internal void OnSelectionChange(Worksheet sheet, Range target) => Raise(SheetSelectionChange, sheet, target);

        public bool OnSheetBeforeRightClick(Worksheet sheet, Range target) => RaiseCancel(SheetBeforeRightClick, new object[] { sheet, target, false });

        internal void SetActiveWorkbook(Workbook wb)
        {
            if (ActiveWorkbook == wb)
                return;
            var old = ActiveWorkbook;
            ActiveWorkbook = wb;
            if (old != null && Workbooks.Contains(old))
                Raise(WorkbookDeactivate, old);
            if (wb != null)
                Raise(WorkbookActivate, wb);
        }

        internal IEnumerable<object> AutomationAddIns => AddIns.Items.Where(a => a.Installed && a.Instance != null).Select(a => a.Instance);
    }

    public class Workbooks : IEnumerable
    {
        readonly Application m_app;
        readonly List<Workbook> m_items = new List<Workbook>();
        int m_counter;

        internal Workbooks(Application app) { m_app = app; }

        public int Count => m_items.Count;
        public Workbook this[object Index] => Index is string name
            ? m_items.FirstOrDefault(w => string.Equals(w.Name, name, StringComparison.OrdinalIgnoreCase)) ?? throw new COMException("Workbook " + name + " not open.")
            : m_items[Convert.ToInt32(Index) - 1];

        public Workbook Add(object Template = null)
        {
            var wb = new Workbook(m_app, "Book" + ++m_counter);
            wb.Worksheets.Add();
            wb.Saved = true;
            return Attach(wb);
        }

        public Workbook Open(string Filename, params object[] args)
        {
            var wb = new Workbook(m_app, System.IO.Path.GetFileName(Filename));
            wb.Load(Filename);
            Attach(wb);
            m_app.OnWorkbookOpen(wb);
            return wb;
        }

        internal Workbook Attach(Workbook wb)
        {
            m_items.Add(wb);
            m_app.SetActiveWorkbook(wb);
            return wb;
        }

        internal bool Contains(Workbook wb) => m_items.Contains(wb);

        internal void Remove(Workbook wb)
        {
            m_items.Remove(wb);
            if (m_app.ActiveWorkbook == wb)
                m_app.SetActiveWorkbook(m_items.LastOrDefault());
        }

        public void Close()
        {
            foreach (var wb in m_items.ToArray())
                wb.Close();
        }

        public IEnumerator GetEnumerator() => m_items.ToList().GetEnumerator();
    }

    public class Window
    {
        internal Window(Workbook wb, int hwnd) { Workbook = wb; Hwnd = hwnd; }

        public Workbook Workbook { get; }

        public int Hwnd { get; set; }
        public string Caption => Workbook.Name;

        public void Activate() => Workbook.Activate();
    }

    public class Windows : IEnumerable
    {
        readonly List<Window> m_items;

        internal Windows(IEnumerable<Window> items) { m_items = items.ToList(); }

        public int Count => m_items.Count;
        public Window this[object Index] => m_items[Convert.ToInt32(Index) - 1];
        public IEnumerator GetEnumerator() => m_items.GetEnumerator();
    }

    public class AddIn
    {
        readonly Application m_app;
        bool m_installed;

        internal AddIn(Application app, string progId) { m_app = app; ProgId = progId; }

        public string ProgId { get; }
        public string Name => ProgId;
        internal object Instance { get; private set; }

        public bool Installed
        {
            get => m_installed;
            set
            {
                if (value == m_installed)
                    return;
                m_installed = value;
                Array custom = new object[0];
                if (value)
                {
                    Instance = AddInRegistry.Create(ProgId);
                    (Instance as Extensibility.IDTExtensibility2)?.OnConnection(m_app, Extensibility.ext_ConnectMode.ext_cm_AfterStartup, this, ref custom);
                    m_app.CalculateFull();
                }
                else
                {
                    try
                    {
                        (Instance as Extensibility.IDTExtensibility2)?.OnDisconnection(Extensibility.ext_DisconnectMode.ext_dm_UserClosed, ref custom);
                    }
                    catch (ArgumentException)
                    {
                    }
                    Instance = null;
                }
            }
        }
    }

    public class AddIns : IEnumerable
    {
        readonly Application m_app;
        internal readonly List<AddIn> Items = new List<AddIn>();

        internal AddIns(Application app) { m_app = app; }

        public int Count => Items.Count;
        public AddIn this[object Index] => Index is string name
            ? Items.FirstOrDefault(a => a.ProgId == name) ?? throw new COMException("Add-in " + name + " not found.")
            : Items[Convert.ToInt32(Index) - 1];

        public AddIn Add(string Filename, object CopyFile = null)
        {
            if (!AddInRegistry.IsRegistered(Filename))
                throw new COMException("Add-in " + Filename + " is not registered.");
            var addIn = Items.FirstOrDefault(a => a.ProgId == Filename);
            if (addIn == null)
                Items.Add(addIn = new AddIn(m_app, Filename));
            return addIn;
        }

        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public class COMAddIn
    {
        public string ProgId { get; internal set; }
        public string Description { get; set; }
        public bool Connect { get; set; }
        public object Object { get; set; }
    }

    public class COMAddIns : IEnumerable
    {
        readonly List<COMAddIn> m_items = new List<COMAddIn>();

        public int Count => m_items.Count;

        public COMAddIn Item(object Index) => Index is string id
            ? m_items.FirstOrDefault(a => a.ProgId == id) ?? throw new COMException("COM add-in " + id + " not found.")
            : m_items[Convert.ToInt32(Index) - 1];

        public COMAddIn Register(string progId, object automationObject)
        {
            var addIn = new COMAddIn { ProgId = progId, Description = progId, Connect = true, Object = automationObject };
            m_items.Add(addIn);
            return addIn;
        }

        public IEnumerator GetEnumerator() => m_items.GetEnumerator();
    }

    public static class AddInRegistry
    {
        static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        public static void Register(string progId, Type type) { lock (s_types) s_types[progId] = type; }

        public static bool IsRegistered(string progId) { lock (s_types) return s_types.ContainsKey(progId); }

        public static object Create(string progId)
        {
            Type type;
            lock (s_types)
                if (!s_types.TryGetValue(progId, out type))
                    throw new COMException("Class not registered: " + progId);
            return Activator.CreateInstance(type);
        }
    }

    public sealed class IndexedProperty<T>
    {
        readonly Func<object[], T> m_get;
        readonly Action<object[], T> m_set;

        public IndexedProperty(Func<object[], T> get, Action<object[], T> set = null) { m_get = get; m_set = set; }

        public T this[object A = null, object B = null, object C = null, object D = null]
        {
            get => m_get(Args(A, B, C, D));
            set => m_set(Args(A, B, C, D), value);
        }

        static object[] Args(params object[] args) => args.Select(a => a is System.Reflection.Missing ? null : a).ToArray();

        public static implicit operator T(IndexedProperty<T> p) => p.m_get(new object[4]);

        public override string ToString() => Convert.ToString(m_get(new object[4]));
    }
}
