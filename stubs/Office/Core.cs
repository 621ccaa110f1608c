// Stand-in for Microsoft.Office.Core: command bars (popup menus), document properties, custom XML parts, task pane and ribbon enums.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;

namespace Microsoft.Office.Core
{
    public enum MsoControlType { msoControlButton = 1, msoControlPopup = 10 }
    public enum MsoDocProperties { msoPropertyTypeNumber = 1, msoPropertyTypeBoolean = 2, msoPropertyTypeDate = 3, msoPropertyTypeString = 4 }
    public enum MsoCTPDockPosition { msoCTPDockPositionLeft, msoCTPDockPositionTop, msoCTPDockPositionRight, msoCTPDockPositionBottom, msoCTPDockPositionFloating }
    public enum MsoCTPDockPositionRestrict { msoCTPDockPositionRestrictNone, msoCTPDockPositionRestrictNoChange, msoCTPDockPositionRestrictNoHorizontal, msoCTPDockPositionRestrictNoVertical }
    public enum RibbonControlSize { RibbonControlSizeRegular, RibbonControlSizeLarge }

    public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

    public class CommandBars : IEnumerable
    {
        readonly List<CommandBar> m_bars = new List<CommandBar>();

        public CommandBars(params string[] names)
        {
            foreach (var name in names)
                m_bars.Add(new CommandBar(this, name));
        }

        public int Count => m_bars.Count;

        public CommandBar this[object index] => index is string name
            ? m_bars.FirstOrDefault(b => b.Name == name) ?? throw new ArgumentException("No command bar " + name)
            : m_bars[Convert.ToInt32(index) - 1];

        public IEnumerator GetEnumerator() => m_bars.GetEnumerator();

        internal IEnumerable<CommandBarControl> AllControls() => m_bars.SelectMany(b => b.Controls.Deep());
    }

    public class CommandBar
    {
        internal CommandBar(CommandBars owner, string name)
        {
            Name = name;
            Controls = new CommandBarControls(owner);
        }

        public string Name { get; }
        public CommandBarControls Controls { get; }

        /// <summary>
        /// Id is ignored in this stub, whereas Office's FindControl also matches controls by their
        /// built-in Id, so a search given only an Id returns the first control found, or null if
        /// there is none.
        /// </summary>
        public CommandBarControl FindControl(object Type = null, object Id = null, object Tag = null, object Visible = null, object Recursive = null)
        {
            var all = Recursive is bool r && r ? Controls.Deep() : Controls.Cast<CommandBarControl>();
            return all.FirstOrDefault(c => (!(Type is MsoControlType t) || c.Type == t) && (!(Tag is string tag) || c.Tag == tag)
                && (!(Visible is bool v) || !v || c.Visible));
        }
    }

    public class CommandBarControls : IEnumerable
    {
        readonly CommandBars m_owner;
        internal readonly List<CommandBarControl> Items = new List<CommandBarControl>();

        internal CommandBarControls(CommandBars owner) { m_owner = owner; }

        public int Count => Items.Count;
        public CommandBarControl this[object index] => Items[Convert.ToInt32(index) - 1];

        /// <summary>
        /// Id, Parameter and Temporary are ignored here, and every type other than a popup becomes
        /// a plain button, whereas Office adds the built-in control an Id names and creates the
        /// control type asked for.
        /// </summary>
        public CommandBarControl Add(object Type = null, object Id = null, object Parameter = null, object Before = null, object Temporary = null)
        {
            var type = Type is MsoControlType t ? t : MsoControlType.msoControlButton;
            CommandBarControl control = type == MsoControlType.msoControlPopup ? new CommandBarPopup(m_owner) : (CommandBarControl)new CommandBarButton(m_owner);
            control.Type = type;
            control.Collection = this;
            int before = Before is int b ? b - 1 : Items.Count;
            Items.Insert(Math.Max(0, Math.Min(before, Items.Count)), control);
            return control;
        }

        public IEnumerator GetEnumerator() => Items.ToList().GetEnumerator();

        internal IEnumerable<CommandBarControl> Deep() =>
            Items.SelectMany(c => new[] { c }.Concat(c is CommandBarPopup p ? p.Controls.Deep() : Enumerable.Empty<CommandBarControl>()));
    }

    public class CommandBarControl
    {
        internal readonly CommandBars Owner;
        internal CommandBarControls Collection;

        internal CommandBarControl(CommandBars owner) { Owner = owner; }

        public MsoControlType Type { get; internal set; }
        public string Tag { get; set; }
        public string Caption { get; set; }
        public bool BeginGroup { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public int FaceId { get; set; }

        public void Delete(object Temporary = null)
        {
            Collection?.Items.Remove(this);
            Collection = null;
        }
    }

    public class CommandBarPopup : CommandBarControl
    {
        internal CommandBarPopup(CommandBars owner) : base(owner) { Controls = new CommandBarControls(owner); }

        public CommandBarControls Controls { get; }
    }

    public class CommandBarButton : CommandBarControl
    {
        internal CommandBarButton(CommandBars owner) : base(owner) { }

        public event _CommandBarButtonEvents_ClickEventHandler Click;

        public void Execute()
        {
            bool cancel = false;
            var targets = string.IsNullOrEmpty(Tag) ? new CommandBarControl[] { this } : Owner.AllControls().Where(c => c.Tag == Tag).ToArray();
            foreach (var button in targets.OfType<CommandBarButton>())
                button.Click?.Invoke(button, ref cancel);
        }
    }

    public class DocumentProperty
    {
        internal DocumentProperties Owner;

        public string Name { get; internal set; }
        public MsoDocProperties Type { get; set; }
        public object Value { get; set; }

        public void Delete() => Owner.Items.Remove(this);
    }

    public class DocumentProperties : IEnumerable
    {
        internal readonly List<DocumentProperty> Items = new List<DocumentProperty>();

        public int Count => Items.Count;

        public DocumentProperty this[object Index] => Index is string name
            ? Items.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)) ?? throw new ArgumentException("Property " + name + " not found.")
            : Items[Convert.ToInt32(Index) - 1];

        public DocumentProperty Add(string Name, bool LinkToContent, object Type, object Value) => Add(Name, LinkToContent, Type, Value, null);

        public DocumentProperty Add(string Name, bool LinkToContent, object Type = null, object Value = null, object LinkSource = null)
        {
            if (Items.Any(p => string.Equals(p.Name, Name, StringComparison.OrdinalIgnoreCase)))
                throw new COMException("Property " + Name + " already exists.");
            var prop = new DocumentProperty { Owner = this, Name = Name, Type = Type is MsoDocProperties t ? t : MsoDocProperties.msoPropertyTypeString, Value = Value };
            Items.Add(prop);
            return prop;
        }

        public IEnumerator GetEnumerator() => Items.ToList().GetEnumerator();
    }

    public class CustomXMLPart
    {
        internal CustomXMLParts Owner;

        public string Id { get; internal set; }
        public string XML { get; internal set; }
        /// <summary>
        /// Always false in this stub, whereas Office reports true for the parts it creates itself,
        /// such as the core document properties.
        /// </summary>
        public bool BuiltIn => false;

        public void Delete() => Owner.Items.Remove(this);
    }

    public class CustomXMLParts : IEnumerable
    {
        internal readonly List<CustomXMLPart> Items = new List<CustomXMLPart>();

        public int Count => Items.Count;
        public CustomXMLPart this[object Index] => Items[Convert.ToInt32(Index) - 1];

        /// <summary>
        /// SchemaCollection is ignored here, so the only check is that the XML is well formed,
        /// unlike Office, which validates the part against the given schemas.
        /// </summary>
        public CustomXMLPart Add(string XML = "", object SchemaCollection = null) => Add(XML, "{" + Guid.NewGuid().ToString().ToUpper() + "}");

        internal CustomXMLPart Add(string xml, string id)
        {
            if (!string.IsNullOrEmpty(xml))
                new XmlDocument().LoadXml(xml);
            var part = new CustomXMLPart { Owner = this, Id = id, XML = xml };
            Items.Add(part);
            return part;
        }

        public CustomXMLPart SelectByID(string Id) => Items.FirstOrDefault(p => p.Id == Id);

        public IEnumerator GetEnumerator() => Items.ToList().GetEnumerator();
    }
}
