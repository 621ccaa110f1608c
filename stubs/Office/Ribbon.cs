// Stand-in for Microsoft.Office.Tools.Ribbon (VSTO ribbon designer types): tabs, groups and controls a host can show.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using Microsoft.Office.Core;

namespace Microsoft.Office.Tools.Ribbon
{
    public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);
    public delegate void RibbonUIEventHandler(object sender, RibbonUIEventArgs e);

    public class RibbonControlEventArgs : EventArgs
    {
        public RibbonControlEventArgs(RibbonControl control) { Control = control; }

        public RibbonControl Control { get; }
    }

    public class RibbonUIEventArgs : EventArgs
    {
    }

    public interface IRibbonExtension
    {
    }

    public class RibbonFactory
    {
        internal readonly List<RibbonBase> Ribbons = new List<RibbonBase>();

        public RibbonTab CreateRibbonTab() => new RibbonTab();
        public RibbonGroup CreateRibbonGroup() => new RibbonGroup();
        public RibbonButton CreateRibbonButton() => new RibbonButton();
        public RibbonToggleButton CreateRibbonToggleButton() => new RibbonToggleButton();
        public RibbonLabel CreateRibbonLabel() => new RibbonLabel();
        public RibbonSeparator CreateRibbonSeparator() => new RibbonSeparator();
    }

    public abstract class RibbonComponent : Component
    {
        string m_label;
        bool m_enabled = true, m_visible = true;

        public event EventHandler Changed;

        protected void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);

        public string Name { get; set; }
        public object Tag { get; set; }
        public string Label { get => m_label; set { m_label = value; OnChanged(); } }
        public bool Enabled { get => m_enabled; set { m_enabled = value; OnChanged(); } }
        public bool Visible { get => m_visible; set { m_visible = value; OnChanged(); } }

        /// <summary>
        /// Layout suspension does nothing in this stub, whereas in VSTO SuspendLayout holds back
        /// the layout logic of the component until ResumeLayout or PerformLayout is called.
        /// </summary>
        public void SuspendLayout() { }
        public void ResumeLayout(bool performLayout) { }
        public void PerformLayout() { }
    }

    public abstract class RibbonControl : RibbonComponent
    {
        Image m_image;

        public string ScreenTip { get; set; }
        public string SuperTip { get; set; }
        public string KeyTip { get; set; }
        public string OfficeImageId { get; set; }
        public bool ShowImage { get; set; }
        public bool ShowLabel { get; set; } = true;
        public RibbonControlSize ControlSize { get; set; }
        public Image Image { get => m_image; set { m_image = value; OnChanged(); } }
    }

    public class RibbonButton : RibbonControl
    {
        public event RibbonControlEventHandler Click;

        public void PerformClick() => Click?.Invoke(this, new RibbonControlEventArgs(this));
    }

    public class RibbonToggleButton : RibbonControl
    {
        bool m_checked;

        public event RibbonControlEventHandler Click;

        public bool Checked { get => m_checked; set { m_checked = value; OnChanged(); } }

        public void PerformClick()
        {
            Checked = !Checked;
            Click?.Invoke(this, new RibbonControlEventArgs(this));
        }
    }

    public class RibbonLabel : RibbonControl
    {
    }

    public class RibbonSeparator : RibbonControl
    {
    }

    public class RibbonGroup : RibbonComponent
    {
        public IList<RibbonControl> Items { get; } = new List<RibbonControl>();
    }

    public class RibbonTab : RibbonComponent
    {
        public IList<RibbonGroup> Groups { get; } = new List<RibbonGroup>();
        public string ControlId { get; set; }
    }

    public abstract class RibbonBase : RibbonComponent, IRibbonExtension
    {
        protected RibbonBase(RibbonFactory factory)
        {
            Factory = factory;
            factory.Ribbons.Add(this);
        }

        public RibbonFactory Factory { get; }
        public string RibbonType { get; set; }
        public IList<RibbonTab> Tabs { get; } = new List<RibbonTab>();
        public event RibbonUIEventHandler Load;

        public void PerformLoad() => Load?.Invoke(this, new RibbonUIEventArgs());
    }

    public abstract class RibbonCollectionBase
    {
        readonly RibbonFactory m_factory;

        protected RibbonCollectionBase(RibbonFactory factory) { m_factory = factory; }

        protected T GetRibbon<T>() where T : RibbonBase => m_factory.Ribbons.OfType<T>().FirstOrDefault();
    }
}
