using WelraTro.Reporting;
using WelraTro.Toolkit;
using WelraTro.Reporting.Report.Definition;

namespace WelraTro.Controls.Report
{
	/// <summary>
	/// This class must not depend on any controls program
	/// </summary>
	public class ParameterWizardContext
	{
		/// <summary>
		/// This Provider will be used to require each ModuleInfo.
		/// </summary>
		public IModuleInfoProvider ModuleInfoProvider { get; set; }

		/// <summary>
		/// This Manager will fetch latest Data of each ModuleInfo in different Part.
		/// </summary>
		public ILookupDataManager DataManager { get; set; }

		/// <summary>
		/// If Current ModuleInfo is a ReportUnit. The correspond ParameterWizard will use this property to get parameter collection.
		/// </summary>
		public ModuleInfo ModuleInfo { get; set; }

		/// <summary>
		/// If Current ModuleInfo is a Report loop ReportModel. The correspond ParameterWizard will use this to get
		/// linked parameter collection.
		/// </summary>
		public ModuleInfo LoopModuleInfo { get; set; }

		/// <summary>
		/// Parameter being created or edited by the wizard; paired with EditExisting to tell a new
		/// parameter from an existing one.
		/// </summary>
		public Parameter CurrentParameter { get; set; }

		public ParameterCollection Parameters { get; set; }

		public string DefaultName { get; set; }

		/// <summary>
		/// When true the wizard works on an existing parameter rather than creating one from
		/// DefaultName.
		/// </summary>
		public bool EditExisting { get; set; }

		public bool MultiSelection { get; set; }

		/// <summary>
		/// Whether the wizard may accept a parameter with no value.
		/// </summary>
		public bool AllowEmpty { get; set; }

		/// <summary>
		/// This Property is used to present each ModuleInfo's DebugParameter
		/// </summary>
		public string DefaultValue { get; set; }

	}
}
