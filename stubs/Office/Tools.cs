// Stand-in for the VSTO runtime (Microsoft.Office.Tools, .Tools.Excel, Microsoft.VisualStudio.Tools.Applications.Runtime): add-in base, factory, custom task panes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Ribbon;

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StartupObjectAttribute : Attribute
    {
        public StartupObjectAttribute(int order) { Order = order; }

        public int Order { get; }
    }
}

namespace Microsoft.Office.Tools
{
    public interface ICachedDataHost
    {
        bool IsCacheInitialized { get; }
        void FillCachedData(object hostObject);
        void StartCaching(object hostObject, string memberName);
        void StopCaching(object hostObject, string memberName);
        bool IsCached(object hostObject, string memberName);
        bool NeedsFill(object hostObject, string memberName);
    }

    public abstract class AddInBase
    {
        readonly IServiceProvider m_services;

        protected AddInBase(Excel.ApplicationFactory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
        {
            m_services = serviceProvider;
            Identifier = identifier;
        }

        public string Identifier { get; }
        public event EventHandler Startup;
        public event EventHandler Shutdown;
        protected ICachedDataHost DataHost => null;

        protected T GetHostItem<T>(Type type, string cookie) => (T)m_services.GetService(type);

        protected virtual void Initialize() { }
        protected virtual void FinishInitialization() { }
        protected virtual void InitializeDataBindings() { }
        protected virtual void OnStartup() => Startup?.Invoke(this, EventArgs.Empty);
        protected virtual void OnShutdown() => Shutdown?.Invoke(this, EventArgs.Empty);
        protected virtual object RequestComAddInAutomationService() => null;
        protected virtual IRibbonExtension[] CreateRibbonObjects() => new IRibbonExtension[0];
        protected void BeginInit() { }
        protected void EndInit() { }
    }

    public class CustomTaskPane : IDisposable
    {
        MsoCTPDockPosition m_dock = MsoCTPDockPosition.msoCTPDockPositionRight;
        bool m_visible;

        internal CustomTaskPane(UserControl control, string title, object window)
        {
            Control = control;
            Title = title;
            Window = window;
        }

        public UserControl Control { get; }
        public string Title { get; }
        public object Window { get; }
        public MsoCTPDockPositionRestrict DockPositionRestrict { get; set; }
        /// <summary>
        /// Width and Height here accept any value in any dock position, whereas Office throws when
        /// Width is set on a pane docked top or bottom, or Height on a pane docked left or right.
        /// </summary>
        public int Width { get; set; } = 300;
        public int Height { get; set; } = 300;
        public event EventHandler VisibleChanged;
        public event EventHandler DockPositionChanged;

        public event EventHandler LayoutChanged;

        public MsoCTPDockPosition DockPosition
        {
            get => m_dock;
            set
            {
                if (m_dock == value)
                    return;
                m_dock = value;
                DockPositionChanged?.Invoke(this, EventArgs.Empty);
                LayoutChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool Visible
        {
            get => m_visible;
            set
            {
                if (m_visible == value)
                    return;
                m_visible = value;
                VisibleChanged?.Invoke(this, EventArgs.Empty);
                LayoutChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Dispose()
        {
            Visible = false;
            Control.Dispose();
        }
    }

    public class CustomTaskPaneCollection : IEnumerable<CustomTaskPane>, IDisposable
    {
        readonly Func<object> m_activeWindow;
        readonly List<CustomTaskPane> m_items = new List<CustomTaskPane>();

        internal CustomTaskPaneCollection(Func<object> activeWindow) { m_activeWindow = activeWindow; }

        public event EventHandler Changed;

        public int Count => m_items.Count;
        public CustomTaskPane this[int index] => m_items[index];

        public CustomTaskPane Add(UserControl control, string title) => Add(control, title, m_activeWindow());

        public CustomTaskPane Add(UserControl control, string title, object window)
        {
            var pane = new CustomTaskPane(control, title, window);
            m_items.Add(pane);
            Changed?.Invoke(this, EventArgs.Empty);
            return pane;
        }

        public bool Remove(CustomTaskPane customTaskPane)
        {
            bool removed = m_items.Remove(customTaskPane);
            Changed?.Invoke(this, EventArgs.Empty);
            return removed;
        }

        public void BeginInit() { }
        public void EndInit() { }

        public void Dispose()
        {
            foreach (var pane in m_items.ToArray())
                Remove(pane);
        }

        public IEnumerator<CustomTaskPane> GetEnumerator() => m_items.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class SmartTagCollection : List<object>, IDisposable
    {
        public void BeginInit() { }
        public void EndInit() { }
        public void Dispose() => Clear();
    }
}

namespace Microsoft.Office.Tools.Excel
{
    public class ApplicationFactory : IServiceProvider
    {
        readonly RibbonFactory m_ribbonFactory = new RibbonFactory();

        public ApplicationFactory(Interop.Excel.Application application) { Application = application; }

        public Interop.Excel.Application Application { get; }
        public CustomTaskPaneCollection TaskPanes { get; private set; }

        public object GetService(Type serviceType) => serviceType.IsInstanceOfType(Application) ? Application : null;

        public RibbonFactory GetRibbonFactory() => m_ribbonFactory;

        public CustomTaskPaneCollection CreateCustomTaskPaneCollection(IServiceProvider serviceProvider, object container, string primaryCookie, string identifier, object owner) =>
            TaskPanes = new CustomTaskPaneCollection(() => Application.ActiveWindow);

        public SmartTagCollection CreateSmartTagCollection(IServiceProvider serviceProvider, object container, string primaryCookie, string identifier, object owner) =>
            new SmartTagCollection();
    }
}
