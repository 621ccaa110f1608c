// Enums, delegates and small helpers the designer uses and no file defined.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using WelraTro.Framework;
using WelraTro.Reporting;
using WelraTro.ReportDesigner.Forms;
using WelraTro.ReportDesigner.Shared.ViewModels.Api;
using WelraTro.ReportPlayer;
using WelraTro.Toolkit.Forms;

namespace WelraTro.ReportDesigner
{
    public enum AutoGroup
    {
        None,
        User,
        Row,
        Column,
        Never
    }

    public enum CreateGroupOption
    {
        Always,
        Conditionally,
        OnDemand
    }

    public enum MetaParameterValueType
    {
        Expression,
        Default,
        Blank
    }

    public enum StorageCategory
    {
        Key,
        Value
    }

    public enum DefinitionTab
    {
        Filters,
        Fields,
        Specials,
        DrillTo,
        Storage,
        MetaParameter
    }

    internal delegate void EnvironmentChangedEventHandler(object sender, EnvironmentChangedEventArgs e);

    internal delegate void SheetChangeEventHandler(object sender, SheetChangeEventArgs e);

    internal delegate void SheetSelectionChangeEventHandler(object sender, SheetSelectionChangeEventArgs e);

    public delegate void ReportStateChangedEventHandler(object sender, ReportStateChangedEventArgs e);

    public delegate void ReportLoadingCompleteEventHandler(object sender, ReportLoadingCompleteEventArgs e);

    public delegate void MetaParameterChangedEventHandler(object sender, MetaParameterChangedEventArgs e);

    /// <summary>
    /// Exposes the host window as an IWin32Window so it can be passed as the owner of dialogs.
    /// </summary>
    public interface IReportingAddIn
    {
        IWin32Window ExcelWindow { get; }
    }

    /// <summary>
    /// Wraps a raw window handle so native windows can own WinForms dialogs. The handle is fixed at
    /// construction.
    /// </summary>
    public class WindowWrapper : IWin32Window
    {
        public WindowWrapper(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; }
    }

    internal static class AlertHelper
    {
        /// <summary>
        /// Tells the user why a service cannot be used; true when it answered as a usable server.
        /// </summary>
        public static bool VerifyServer(IWin32Window owner, GetServiceInfoResult info)
        {
            // Only the Enterprise and StandAlone statuses count as usable. Any other status, or
            // null info, falls through to the error.
            if (info != null && (info.Status == ServiceStatus.Enterprise || info.Status == ServiceStatus.StandAlone))
                return true;
            // Uses the service's own message when there is one, otherwise the NotConnected
            // resource text.
            string message = info == null || string.IsNullOrEmpty(info.Message) ? Resources.NotConnected : info.Message;
            // The error is shown before returning false, so callers need not alert the user
            // themselves.
            MsgBox.ErrorBox(owner, message);
            return false;
        }
    }

    /// <summary>
    /// Wraps a ModuleNode that may be null; every member checks for that instead of throwing.
    /// </summary>
    internal class DimensionView
    {
        private readonly ModuleNode _node;

        public DimensionView(ModuleNode node)
        {
            _node = node;
        }

        public string Name => _node?.Name;

        public bool HasValue => _node != null;

        public IEnumerable<ModuleNode> GetStorageNodes()
        {
            // Lists only the node's direct ModuleNode children whose storage type is not None.
            return _node == null ? Enumerable.Empty<ModuleNode>() : _node.Nodes.OfType<ModuleNode>().Where(n => n.StorageType != ModuleStorageType.None);
        }

        public bool HasStorageNode(string uniqueName)
        {
            // Compares unique names ignoring case under the invariant culture.
            return GetStorageNodes().Any(n => string.Equals(n.UniqueName, uniqueName, StringComparison.InvariantCultureIgnoreCase));
        }

        public override string ToString()
        {
            // A view without a node shows as empty text.
            return _node == null ? string.Empty : _node.GetDisplayName();
        }
    }
}
