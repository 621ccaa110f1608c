// Stand-in for the Excel Workbook, Sheets and Names objects; saves and opens its own small XML form (not .xlsx).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlFileFormat { xlOpenXMLWorkbookMacroEnabled = 52, xlOpenXMLWorkbook = 51, xlWorkbookDefault = 51 }
    public enum XlSaveAsAccessMode { xlExclusive = 3, xlNoChange = 1, xlShared = 2 }
    public enum XlSheetType { xlWorksheet = -4167, xlChart = -4109 }

    public interface _Workbook
    {
        string Name { get; }
    }

    public class Workbook : _Workbook
    {
        readonly Window m_window;
        string m_password;

        internal Workbook(Application app, string name)
        {
            Application = app;
            Name = name;
            Sheets = new Sheets(this, null);
            Names = new Names(this, null);
            m_window = new Window(this, Application.NextHwnd());
        }

        public Application Application { get; }
        public Application Parent => Application;
        public string Name { get; private set; }
        public string Path { get; private set; } = string.Empty;
        public string FullName => Path.Length == 0 ? Name : System.IO.Path.Combine(Path, Name);
        public bool Saved { get; set; } = true;
        public Sheets Sheets { get; }
        /// <summary>
        /// Returns a snapshot of the worksheets taken at the call, so its Count and items do not
        /// follow later additions or deletions, unlike Excel, whose Worksheets collection is live.
        /// </summary>
        public Sheets Worksheets => new Sheets(this, Sheets.Items.OfType<Worksheet>());
        public Names Names { get; }
        public DocumentProperties CustomDocumentProperties { get; } = new DocumentProperties();
        public CustomXMLParts CustomXMLParts { get; } = new CustomXMLParts();
        public Windows Windows => new Windows(new[] { m_window });
        public bool ProtectStructure { get; private set; }
        public bool ProtectWindows { get; private set; }
        public dynamic ActiveSheet => Active;
        internal object Active;
        /// <summary>
        /// A fixed list of eight style names, each with NameLocal equal to Name, unlike Excel,
        /// whose Styles collection holds many more built-in styles plus any that are added.
        /// </summary>
        public IEnumerable<Style> Styles => new[] { "Normal", "Comma", "Currency", "Percent", "Input", "Output", "Calculation", "Note" }.Select(n => new Style { Name = n });
        public PivotCaches PivotCaches() => new PivotCaches(this);

        public void Activate() => Application.SetActiveWorkbook(this);

        public void Protect(object Password = null, object Structure = null, object Windows = null)
        {
            m_password = Password as string;
            ProtectStructure = Structure as bool? ?? true;
            ProtectWindows = Windows as bool? ?? false;
        }

        public void Unprotect(object Password = null)
        {
            if (!string.IsNullOrEmpty(m_password) && m_password != Password as string)
                throw new COMException("The password you supplied is not correct.");
            ProtectStructure = ProtectWindows = false;
            m_password = null;
        }

        public void Save()
        {
            if (Path.Length == 0)
            {
                var name = Application.GetSaveAsFilename(Name, "Workbook,*.xlsx") as string;
                if (name != null)
                    SaveAs(name);
                return;
            }
            if (!Application.OnBeforeSave(this, false))
                Write(FullName);
        }

        /// <summary>
        /// Only Filename is used; FileFormat, Password and the other arguments are ignored, whereas
        /// Excel uses FileFormat to pick the saved format and Password to set a password for
        /// opening.
        /// </summary>
        public void SaveAs(object Filename = null, object FileFormat = null, object Password = null, object WriteResPassword = null, object ReadOnlyRecommended = null,
            object CreateBackup = null, XlSaveAsAccessMode AccessMode = XlSaveAsAccessMode.xlNoChange, object ConflictResolution = null, object AddToMru = null,
            object TextCodepage = null, object TextVisualLayout = null, object Local = null)
        {
            if (Application.OnBeforeSave(this, false))
                return;
            var file = System.IO.Path.GetFullPath((string)Filename);
            Write(file);
            Path = System.IO.Path.GetDirectoryName(file);
            Name = System.IO.Path.GetFileName(file);
        }

        public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null)
        {
            SaveChanges = SaveChanges is System.Reflection.Missing ? null : SaveChanges;
            if (Application.OnBeforeClose(this))
                return;
            if (SaveChanges == null && !Saved && Application.DisplayAlerts)
            {
                var answer = System.Windows.Forms.MessageBox.Show("Do you want to save the changes you made to '" + Name + "'?", "Excel", System.Windows.Forms.MessageBoxButtons.YesNoCancel);
                if (answer == System.Windows.Forms.DialogResult.Cancel)
                    return;
                SaveChanges = answer == System.Windows.Forms.DialogResult.Yes;
            }
            if (SaveChanges is bool save && save)
            {
                if (Filename is string file)
                    SaveAs(file);
                else
                    Save();
            }
            Application.Workbooks.Remove(this);
        }

        internal void Calculate()
        {
            foreach (var ws in Sheets.Items.OfType<Worksheet>())
                ws.Calculate();
        }

        internal static string Text(object value) => value is DateTime d ? d.ToString("o") : value is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : value?.ToString();

        internal static XElement Value(string element, object value) => new XElement(element, new XAttribute("Type", value?.GetType().Name ?? "Null"), Text(value));

        internal static object Value(XElement e)
        {
            string text = e.Value;
            switch ((string)e.Attribute("Type"))
            {
                case "Null": return null;
                case "Double": return double.Parse(text, CultureInfo.InvariantCulture);
                case "Int32": return int.Parse(text, CultureInfo.InvariantCulture);
                case "Boolean": return bool.Parse(text);
                case "DateTime": return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                default: return text;
            }
        }

        void Write(string file)
        {
            var doc = new XElement("Workbook",
                CustomDocumentProperties.Items.Select(p => Value("Property", p.Value).With(new XAttribute("Name", p.Name), new XAttribute("PropertyType", p.Type))),
                CustomXMLParts.Items.Select(p => new XElement("CustomXmlPart", new XAttribute("Id", p.Id), p.XML)),
                Names.ToXml(),
                Sheets.Items.Select(s => s is Worksheet ws ? ws.ToXml() : new XElement("Chart", new XAttribute("Name", ((Chart)s).Name), new XAttribute("Visible", ((Chart)s).Visible))),
                new XAttribute("Active", Active == null ? string.Empty : SheetName(Active)));
            doc.Save(file);
            Saved = true;
        }

        internal void Load(string file)
        {
            var doc = XElement.Load(file);
            if (doc.Name != "Workbook")
                throw new COMException("'" + file + "' is not a workbook of this Excel stand-in.");
            Path = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(file));
            foreach (var p in doc.Elements("Property"))
                CustomDocumentProperties.Add((string)p.Attribute("Name"), false, Enum.Parse(typeof(MsoDocProperties), (string)p.Attribute("PropertyType")), Value(p));
            foreach (var p in doc.Elements("CustomXmlPart"))
                CustomXMLParts.Add(p.Value, (string)p.Attribute("Id"));
            foreach (var s in doc.Elements())
            {
                if (s.Name == "Worksheet")
                    Worksheets.Add(After: Sheets.Items.LastOrDefault()).FromXml(s);
                else if (s.Name == "Chart")
                    Sheets.Insert(new Chart(this) { Name = (string)s.Attribute("Name"), Visible = (XlSheetVisibility)Enum.Parse(typeof(XlSheetVisibility), (string)s.Attribute("Visible")) }, Sheets.Count);
            }
            Names.FromXml(doc);
            Active = Sheets.Items.FirstOrDefault(x => SheetName(x) == (string)doc.Attribute("Active")) ?? Sheets.Items.FirstOrDefault();
            Calculate();
            Saved = true;
        }

        internal static string SheetName(object sheet) => sheet is Worksheet ws ? ws.Name : ((Chart)sheet).Name;
    }

    public class Style
    {
        public string Name { get; internal set; }
        public string NameLocal => Name;
    }

    internal static class XmlExtensions
    {
        public static XElement With(this XElement e, params object[] content)
        {
            e.Add(content);
            return e;
        }
    }

    public class Sheets : IEnumerable
    {
        readonly Workbook m_wb;
        readonly List<object> m_view;

        internal Sheets(Workbook wb, IEnumerable<object> view)
        {
            m_wb = wb;
            m_view = view?.ToList();
        }

        internal List<object> Items => m_view ?? m_all;
        readonly List<object> m_all = new List<object>();

        public int Count => Items.Count;

        public dynamic this[object Index]
        {
            get
            {
                if (Index is string[] names)
                    return new Sheets(m_wb, names.Select(n => (object)this[n]));
                if (Index is string name)
                    return Items.FirstOrDefault(s => string.Equals(Workbook.SheetName(s), name, StringComparison.OrdinalIgnoreCase))
                        ?? throw new COMException("Sheet " + name + " not found.");
                // A number outside 1 to Count raises ArgumentOutOfRangeException from the list
                // here, where Excel raises a COMException.
                return Items[Convert.ToInt32(Index) - 1];
            }
        }

        /// <summary>
        /// Count and Type are ignored, so exactly one worksheet is added; with neither Before nor
        /// After it goes after the active sheet, whereas Excel adds Count sheets of the given Type
        /// and places them before the active sheet.
        /// </summary>
        public Worksheet Add(object Before = null, object After = null, object Count = null, object Type = null)
        {
            Before = Before is System.Reflection.Missing ? null : Before;
            After = After is System.Reflection.Missing ? null : After;
            var ws = new Worksheet(m_wb, NewName("Sheet"));
            int index = Before != null ? m_wb.Sheets.Items.IndexOf(Before) : After != null ? m_wb.Sheets.Items.IndexOf(After) + 1 : m_wb.Sheets.Items.IndexOf(m_wb.Active) + 1;
            m_wb.Sheets.Insert(ws, index < 0 ? 0 : index);
            m_wb.Active = ws;
            return ws;
        }

        internal string NewName(string stem)
        {
            int i = 1;
            while (m_wb.Sheets.Items.Any(s => string.Equals(Workbook.SheetName(s), stem + i, StringComparison.OrdinalIgnoreCase)))
                i++;
            return stem + i;
        }

        internal void Insert(object sheet, int index)
        {
            m_wb.Sheets.m_all.Insert(index, sheet);
            m_wb.Saved = false;
        }

        internal void Remove(object sheet)
        {
            m_wb.Application.OnSheetBeforeDelete(sheet);
            int index = m_wb.Sheets.m_all.IndexOf(sheet);
            m_wb.Sheets.m_all.Remove(sheet);
            if (m_wb.Active == sheet)
                m_wb.Active = m_wb.Sheets.m_all.Count == 0 ? null : m_wb.Sheets.m_all[Math.Max(0, index - 1)];
            m_wb.Saved = false;
        }

        public void Copy(object Before = null, object After = null)
        {
            Before = Before is System.Reflection.Missing ? null : Before;
            After = After is System.Reflection.Missing ? null : After;
            var target = Before ?? After;
            var wb = target == null ? new Workbook(m_wb.Application, "Book" + (m_wb.Application.Workbooks.Count + 1)) : m_wb;
            int index = Before != null ? wb.Sheets.Items.IndexOf(Before) : After != null ? wb.Sheets.Items.IndexOf(After) + 1 : 0;
            object last = null;
            foreach (var sheet in Items.ToList())
            {
                var name = Workbook.SheetName(sheet);
                if (wb.Sheets.Items.Any(s => string.Equals(Workbook.SheetName(s), name, StringComparison.OrdinalIgnoreCase)))
                {
                    int n = 2;
                    while (wb.Sheets.Items.Any(s => string.Equals(Workbook.SheetName(s), name + " (" + n + ")", StringComparison.OrdinalIgnoreCase)))
                        n++;
                    name = name + " (" + n + ")";
                }
                last = sheet is Worksheet ws ? (object)ws.CloneTo(wb, name) : new Chart(wb) { Name = name, Visible = ((Chart)sheet).Visible };
                wb.Sheets.Insert(last, index++);
            }
            wb.Active = last;
            if (target == null)
                m_wb.Application.Workbooks.Attach(wb);
        }

        public IEnumerator GetEnumerator() => Items.ToList().GetEnumerator();
    }

    public interface Name
    {
        string Name { get; }
        object RefersTo { get; set; }
        Range RefersToRange { get; }
        void Delete();
    }

    internal class NameItem : Name
    {
        readonly Names m_owner;
        object m_refersTo;

        internal NameItem(Names owner, string name, object refersTo) { m_owner = owner; Key = name; m_refersTo = refersTo; }

        internal string Key;
        string Name.Name => Key;

        public object RefersTo
        {
            get => m_refersTo is Range r ? "=" + r.AddressExternal() : m_refersTo;
            set => m_refersTo = value;
        }

        public Range RefersToRange => m_refersTo is Range r ? r : m_owner.Resolve(m_refersTo as string) ?? throw new COMException("Name " + Key + " does not refer to a range.");

        public void Delete() => m_owner.Items.Remove(this);
    }

    public class Names : IEnumerable
    {
        readonly Workbook m_wb;
        readonly Worksheet m_ws;
        internal readonly List<NameItem> Items = new List<NameItem>();

        internal Names(Workbook wb, Worksheet ws) { m_wb = wb; m_ws = ws; }

        public int Count => Items.Count;

        /// <summary>
        /// IndexLocal and RefersTo are ignored, so a name can be found only by Index, unlike Excel,
        /// which can also look a name up by those arguments.
        /// </summary>
        public Name Item(object Index = null, object IndexLocal = null, object RefersTo = null)
        {
            if (Index is string name)
                return Items.FirstOrDefault(n => string.Equals(n.Key, name, StringComparison.OrdinalIgnoreCase)) ?? throw new COMException("Name " + name + " not found.");
            return Items[Convert.ToInt32(Index) - 1];
        }

        /// <summary>
        /// Only Name or NameLocal and RefersTo or RefersToLocal are used; RefersToR1C1, Visible and
        /// the rest are ignored, whereas Excel accepts a definition given in R1C1 form.
        /// </summary>
        public Name Add(object Name = null, object RefersTo = null, object Visible = null, object MacroType = null, object ShortcutKey = null, object Category = null,
            object NameLocal = null, object RefersToLocal = null, object CategoryLocal = null, object RefersToR1C1 = null, object RefersToR1C1Local = null)
        {
            var key = (string)(Name ?? NameLocal);
            Items.RemoveAll(n => string.Equals(n.Key, key, StringComparison.OrdinalIgnoreCase));
            var item = new NameItem(this, key, RefersTo ?? RefersToLocal);
            Items.Add(item);
            return item;
        }

        internal Range Resolve(string refersTo)
        {
            if (string.IsNullOrEmpty(refersTo))
                return null;
            var text = refersTo.TrimStart('=');
            var sheet = m_ws ?? m_wb.Application.ActiveSheet as Worksheet;
            return Range.Parse(m_wb, sheet, text);
        }

        internal IEnumerable<XElement> ToXml() => Items.Select(n => new XElement("Name", new XAttribute("Name", n.Key), new XAttribute("RefersTo", Convert.ToString(n.RefersTo))));

        internal void FromXml(XElement e)
        {
            foreach (var n in e.Elements("Name"))
                Add((string)n.Attribute("Name"), (string)n.Attribute("RefersTo"));
        }

        public IEnumerator GetEnumerator() => Items.ToList().GetEnumerator();
    }
}
