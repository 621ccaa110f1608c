// Delegates, enums and interfaces the controls use.
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using System.Windows.Forms;
using WelraTro.Reporting;
using WelraTro.ReportDesigner.Shared.ViewModels.Windows;
using WelraTro.Toolkit;

namespace WelraTro.Controls
{
    public delegate void SelectedNodeChangedEventHandler(object sender, SelectedNodeChangedEventArgs e);

    public enum DividerAlignment { Center, Below }

    public enum GradientLabelStyle { TwoColor, ThreeColor }

    public enum UltraStyle { Office2007, Silver, Black }

    public enum UpdateMode { None, Children, Parents, All }

    /// <summary>
    /// Lets a tree control ask, for each item and its TreeNode, which image to show when collapsed
    /// or expanded, and whether to include the item at all.
    /// </summary>
    public interface ITreeControlUIHelper
    {
        int GetCollapsedImageIndex(ItemNode item, TreeNode node);
        int GetExpandedImageIndex(ItemNode item, TreeNode node);
        bool IncludeItem(ItemNode item);
    }

    public interface IItemNodeDataObjectResolver
    {
        IDataObject GetDataObject(ItemNode node);
    }

    /// <summary>
    /// The three lookups form a chain: connections are listed for a model id, and companies for a
    /// connection id. The Selected properties hold the choice made at each level.
    /// </summary>
    public interface ISimpleConfigurationViewModel
    {
        Task<IEnumerable<NameValueItem>> GetIntegrationModelsAsync();
        Task<IEnumerable<NameValueItem>> GetSystemConnectionsAsync(Guid modelId);
        Task<IEnumerable<NameValueItem>> GetCompaniesAsync(Guid connectionId);
        Guid SelectedModel { get; set; }
        Guid SelectedConnection { get; set; }
        string SelectedCompany { get; set; }
        bool IsConfigurationComplete { get; }
        void SaveConfiguration();
    }

    public interface ICopyableValueDescriptor
    {
        bool Copy(object component);
        bool Paste(object component);
    }
}

namespace WelraTro.Controls.Report
{
    public delegate void ParameterChangedEventHandler(object sender, ParameterChangedEventArgs e);
    public delegate void ParameterLookupEventHandler(object sender, ParameterLookupEventArgs e);
    public delegate void ParametersChangedEventHandler(object sender, ParametersChangedEventArgs e);
    public delegate void ButtonClickedEventHandler(object sender, ButtonClickedEventArgs e);
    public delegate void FiltersChangedEventHandler(object sender, FiltersChangedEventArgs e);
    /// <summary>
    /// Signature of LookupDataManager.Invoker. The result is untyped, and LookupControl handles a
    /// DataTable, a ParameterValueLookup or a DateTime.
    /// </summary>
    public delegate object GetLookup(object context);
    /// <summary>
    /// Async lookup keyed by a unique name plus a filter string, returning a typed LookupResult
    /// instead of an object.
    /// </summary>
    public delegate Task<LookupResult> GetLookupAsync(string uniqueName, string lookupFilter);

    /// <summary>
    /// Composite members reuse the base bits: Dimension is 17, Measure 33, Hierarchy 3 and Standard
    /// 7. Constant has the same value as List, so the two cannot be told apart, and a HasFlag(List)
    /// test is true for every composite.
    /// </summary>
    [Flags]
    public enum LookupDialogStyles
    {
        List = 1,
        Parameters = 2,
        DrillTo = 4,
        Multi = 8,
        Dimension = List | 16,
        Measure = List | 32,
        Constant = List,
        Hierarchy = List | Parameters,
        Standard = List | Parameters | DrillTo
    }

    public enum ChangeType { Added, Modified, Deleted }
}

namespace WelraTro.Controls.Configuration
{
    public delegate void KpiSetChangedEventHandler(object sender, KpiSetChangedEventArgs e);
    public delegate void ExpressionSetChangedEventHandler(object sender, ExpressionSetChangedEventArgs e);
    public delegate void SelectedKpiSetChangedEventHandler(object sender, SelectedKpiSetChangedEventArgs e);
    public delegate void SelectedExpressionSetChangedEventHandler(object sender, SelectedExpressionSetChangedEventArgs e);

    /// <summary>
    /// MeasureSelector and DrillToBuilderControl call GetMetaInfo with the data source from their
    /// context. The overloads differ only in also taking MetaInfoTypes.
    /// </summary>
    public interface IMetaInfoService
    {
        MetaInfo GetMetaInfo(string dataSource);
        MetaInfo GetMetaInfo(string dataSource, MetaInfoTypes types);
        Task RefreshMetaInfo(string dataSource, MetaInfoTypes types);
        DataTable GetLookup(string dimAtt);
    }

    /// <summary>
    /// Same shape as IExpressionManagementService: the setup is fetched per integration name, and
    /// single sets are fetched, saved or deleted by Guid.
    /// </summary>
    public interface IKpiManagementService
    {
        KpiSetSetup GetKpiSetSetup(string integrationName);
        KpiSetInfo GetKpiSet(Guid setId);
        void SaveKpiSet(KpiSetInfo kpiSet);
        void DeleteKpiSet(Guid id);
    }

    public interface IExpressionManagementService
    {
        ExpressionSetSetup GetExpressionSetSetup(string integrationName);
        ExpressionSetInfo GetExpressionSet(Guid setId);
        void SaveExpressionSet(ExpressionSetInfo expressionSet);
        void DeleteExpressionSet(Guid id);
    }
}

namespace WelraTro.Controls.General
{
    /// <summary>
    /// Takes the AvalonEdit TextArea that received the drop together with the dropped data.
    /// </summary>
    public delegate void CustomDropDelegate(ICSharpCode.AvalonEdit.Editing.TextArea textArea, object data);
    /// <summary>
    /// Gets the editor text and a character offset into it; the bool result is left to the
    /// implementer.
    /// </summary>
    public delegate bool AutocompleteFilterDelegate(string text, int offset);
}
