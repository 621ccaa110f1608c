// Interfaces, enums and delegates the report player layer uses and no file defined.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using WelraTro.Reporting;
using WelraTro.Reporting.Report.Instance;

namespace WelraTro.ReportPlayer
{
    /// <summary>
    /// Shared vocabulary of the report player. It has enums for document property kinds, publish
    /// modes, drill-down kind and docking, and a server-error delegate. Its interfaces reach a
    /// workbook, its document properties, budget instance sheets, settings and renderers.
    /// IExcelContext extends IExcelRendererProvider, so whatever stands for an open workbook can
    /// also create the renderer that restores or fills it. Two exceptions derive from
    /// ReportPlayerException.
    /// </summary>
    public enum DocumentPropertyType
    {
        Text,
        Date,
        Number,
        YesNo
    }

    public enum PublishType
    {
        None,
        NoPublish,
        Publish,
        Run,
        NewWorkbook,
        Detach
    }

    /// <summary>
    /// PivotTable makes CreateDrillDownItems put the items in a submenu of their own. Normal places
    /// them directly on the cell menu.
    /// </summary>
    public enum DrillDownType
    {
        Normal,
        PivotTable
    }

    public enum DockingStyle
    {
        None,
        Left,
        Right
    }

    public delegate void ServerErrorEventHandler(object sender, ServerErrorEventArgs e);

    public interface IDocumentProperties
    {
        bool HasProperty(string propertyName);
        object GetProperty(string propertyName);
        /// <summary>
        /// The type argument says how the value is stored: text, date, number or yes/no.
        /// </summary>
        void SetProperty(string propertyName, DocumentPropertyType type, object value);
    }

    public interface IBudgetContext
    {
        IEnumerable<_Worksheet> InstanceSheets { get; }
    }

    public interface IExcelRenderer
    {
        void RestoreReport(string password);
        object RenderReport(ExecuteResult result, PublishType publishType, string password, System.ComponentModel.ProgressChangedEventHandler progressChanged);
        void RenderDrillDown(DrillDownData drillDown, DrillDownType type, ParameterValueCollection parameterValues, string password);
    }

    public interface IExcelRendererProvider
    {
        IExcelRenderer CreateRenderer();
    }

    public interface IExcelContext : IExcelRendererProvider
    {
        object Key { get; }
        object Workbook { get; }
        string WorkbookName { get; }
        string WorkbookPath { get; }
        string WorkbookFullName { get; }
        IWin32Window ExcelWindow { get; }
        bool IsProtected { get; }
        IDocumentProperties WorkbookProperties { get; }
        IEnumerable<_Worksheet> InstanceSheets { get; }
        void SetModified(bool value);
        void SetCursor(Cursor cursor);
        string GetEmbeddedXml(string partId);
        string SetEmbeddedXml(string xml);
        Image GetScreenShot(bool usedRange);
    }

    public interface IReportingApplication
    {
        HistorySettings HistorySettings { get; }
        ReportingSettings ReportingSettings { get; }
    }

    public class SettingsException : ReportPlayerException
    {
        public SettingsException(string message) : base(message) { }
    }

    public class SetExcelInteractiveException : ReportPlayerException
    {
        /// <summary>
        /// Takes no message, because the text is fixed.
        /// </summary>
        public SetExcelInteractiveException() : base("Excel could not be set interactive.") { }
    }
}
