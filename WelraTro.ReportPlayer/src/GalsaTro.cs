/*
 * Exposes worksheet-style functions to a COM host application and, once connected, resolves
 * display names through another COM add-in. OnConnection looks that add-in up by name and keeps it
 * in m_designer. The Connector property then lazily asks it for an IReportingConnector.
 * SOLRODORGet returns the connector's display name, or a bracketed "[dimension.attribute]"
 * placeholder when no connector exists. Static members write registry keys during COM registration
 * and run regasm through cmd.exe to register or unregister the assembly.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace WelraTro.ReportPlayer
{

	#region IGalsaTro Interface

	/// <summary>
	/// Function set the host calls by name; GalsaTro is the only implementation.
	/// </summary>
	public interface IGalsaTro
	{
		string SOLRODORGet(string dimension, string attribute);
		object SOLRODORRef(object range, int type = 0);
		string SOLRODORPar(string name);
		string SOLRODORFunc(string name);
	}

	#endregion

	#region IReportConnector Interface

	/// <summary>
	/// The designer's "Object" result is cast to this interface, so its GUID and dual layout must
	/// match what the designer add-in provides.
	/// </summary>
	[Guid("74D2E37F-28C5-4c6f-BC6A-D14BCB15E549")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	[ComVisible(true)]
	public interface IReportingConnector
	{
		/// <summary>
		/// SOLRODORGet always passes row 0, col 0 and isTreeRef false.
		/// </summary>
		string GetDisplayName(int row, int col, string dimension, string attribute, bool isTreeRef);
	}

	#endregion

	#region GalsaTro Class

	[ComVisible(true)]
	[Guid("74B6B2D2-F28A-4f03-BB6A-6B5DA5306460")]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class GalsaTro : Extensibility.IDTExtensibility2, IGalsaTro
	{

		#region Private Members

		public const string ProgId = "WelraTro.ReportPlayer.GalsaTro";
		/// <summary>
		/// Add-in object found in OnConnection; stays null if the lookup throws.
		/// </summary>
		private object m_designer = null;
		/// <summary>
		/// Cached once set; it is cleared only in OnDisconnection.
		/// </summary>
		private IReportingConnector m_connector = null;
		private const string AddinName = "WelraTro.ReportDesigner";

		#endregion

		#region Constructors

		public GalsaTro()
		{
		}

		#endregion

		#region X-Function

		// Get - Function to get external reporting values
		public string SOLRODORGet(string dimension, string attribute)
		{
			// Example: with no connector, ("Sales", "Name") returns "[Sales.Name]".
			if (Connector == null)
			{
				return FormatText(dimension, attribute);
			}
			else
			{
				return Connector.GetDisplayName(0, 0, dimension, attribute, false);
			}
		}

		#endregion

		#region Dummy Functions

		// Ref - Function to get cell reference
		public object SOLRODORRef(object range, int type = 0)
		{
			// Returns 0 whatever range and type are.
			return 0;
		}

		// Par - Function to get report parameter
		public string SOLRODORPar(string name)
		{
			// Example: "Year" returns "[@Year]".
			return FormatText("@" + name);
		}

		// Func - Function to get custom function
		public string SOLRODORFunc(string name)
		{
			return name;
		}

		#endregion

		#region Functions

		// format text as an X-function
		private static string FormatText(string dimension, string attribute)
		{
			return FormatText(dimension + "." + attribute);
		}

		/// <summary>
		/// Example: "abc" becomes "[abc]".
		/// </summary>
		private static string FormatText(string txt)
		{
			return "[" + txt + "]";
		}

		#endregion

		#region Connector Property

		private IReportingConnector Connector
		{
			get
			{
				if (m_connector == null)
				{
					// If "Connect" returns false, null is returned and the lookup is retried on
					// the next access.
					if (m_designer != null && Convert.ToBoolean(LateGet(m_designer, "Connect")))
					{
						// Throws InvalidCastException if the returned object does not implement
						// IReportingConnector.
						m_connector = (IReportingConnector)LateGet(m_designer, "Object");
					}
				}
				return m_connector;
			}
		}

		#endregion

		#region Excluded Methods
		/// <summary>
		/// ComVisible(false) on these overrides keeps them out of the AutoDual class interface.
		/// </summary>
		[ComVisible(false)]
		public new Type GetType()
		{
			return base.GetType();
		}

		[ComVisible(false)]
		public override bool Equals(object obj)
		{
			return base.Equals(obj);
		}

		[ComVisible(false)]
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		[ComVisible(false)]
		public override string ToString()
		{
			return base.ToString();
		}
		#endregion

		#region Registration

		/// <summary>
		/// Called by regasm after standard registration. It adds the "Programmable" key, points
		/// InprocServer32's default value at mscoree.dll, and names the class key.
		/// </summary>
		[ComRegisterFunction()]
		public static void RegisterFunction(Type type)
		{

			// Register the com in the Programmable Key

			Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(GetSubKeyName(ref type, "Programmable"));

			// Set the local Server to be the runtime host.
			var key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(GetSubKeyName(ref type, "InprocServer32"), true);
			key.SetValue("", Environment.SystemDirectory + @"\mscoree.dll", Microsoft.Win32.RegistryValueKind.String);

			key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(GetSubKeyName(ref type, null), true);
			key.SetValue("", "WelraTro Reporting Functions");

		}

		[ComUnregisterFunction()]
		public static void UnregisterFunction(Type type)
		{
			// Passing false means no exception when the key is already gone.
			Microsoft.Win32.Registry.ClassesRoot.DeleteSubKey(GetSubKeyName(ref type, "Programmable"), false);
		}

		/// <summary>
		/// True when the class's CLSID key exists under HKEY_CLASSES_ROOT.
		/// </summary>
		public static bool IsAssemblyRegistered
		{
			get
			{
				Type type = typeof(GalsaTro);
				return Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(GetSubKeyName(ref type, null)) != null;
			}
		}

		public static void RegisterAssembly()
		{
			// Write the output to a temp file so we can get all the messages.
			string tempFile = System.IO.Path.GetTempFileName();
			string regasmPath = System.IO.Path.Combine(System.Runtime.InteropServices.RuntimeEnvironment.GetRuntimeDirectory(), "regasm.exe");
			string args = string.Format(@"/C {0} ""{1}"" /codebase /nologo 2> ""{2}""", regasmPath, System.Reflection.Assembly.GetExecutingAssembly().CodeBase.Replace("file:///", null), tempFile);
			var psi = new System.Diagnostics.ProcessStartInfo("cmd.exe", args)
			{
				CreateNoWindow = true,
				UseShellExecute = true,
				WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden
			};
			using (System.Diagnostics.Process p = System.Diagnostics.Process.Start(psi))
			{
				p.WaitForExit();
				if (p.ExitCode != 0)
				{
					throw new ApplicationException(System.IO.File.ReadAllText(tempFile));
				}
			}
		}
		public static void UnRegisterAssembly()
		{
			// Write the output to a temp file so we can get all the messages.
			string tempFile = System.IO.Path.GetTempFileName();
			string regasmPath = System.IO.Path.Combine(System.Runtime.InteropServices.RuntimeEnvironment.GetRuntimeDirectory(), "regasm.exe");
			// Same command as RegisterAssembly but with /unregister; failures surface the same
			// way.
			string args = string.Format(@"/C {0} ""{1}"" /unregister /nologo 2> ""{2}""", regasmPath, System.Reflection.Assembly.GetExecutingAssembly().CodeBase.Replace("file:///", null), tempFile);
			var psi = new System.Diagnostics.ProcessStartInfo("cmd.exe", args)
			{
				CreateNoWindow = true,
				UseShellExecute = true,
				WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden
			};
			using (System.Diagnostics.Process p = System.Diagnostics.Process.Start(psi))
			{
				p.WaitForExit();
				if (p.ExitCode != 0)
				{
					throw new ApplicationException(System.IO.File.ReadAllText(tempFile));
				}
			}
		}
		#endregion

		#region Helpers
		private static string GetSubKeyName(ref Type type, string subKeyName)
		{
			// Doubled braces yield literal braces. Example: "Programmable" gives
			// "CLSID\{74B6B2D2-F28A-4F03-BB6A-6B5DA5306460}\Programmable", and a null subKeyName
			// leaves a trailing backslash.
			return string.Format(@"CLSID\{{{0}}}\{1}", type.GUID.ToString().ToUpper(), subKeyName);
		}

		// late bound property or method access on a COM object
		private static object LateGet(object target, string name, params object[] args)
		{
			// Combining GetProperty and InvokeMethod lets the name be a property or a method. For
			// example, "Item" is called with AddinName as its argument.
			return target.GetType().InvokeMember(name, BindingFlags.GetProperty | BindingFlags.InvokeMethod, null, target, args);
		}
		#endregion

		#region Voodoo

		public void OnAddInsUpdate(ref Array custom)
		{
		}

		public void OnBeginShutdown(ref Array custom)
		{
		}

		public void OnConnection(object Application, Extensibility.ext_ConnectMode ConnectMode, object AddInInst, ref Array custom)
		{
			try {
				// Sets the thread culture to en-US before any host calls are made.
				System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");

				// find the report designer addin
				try {
					// A missing add-in is ignored here. The following Connector read then yields
					// null, so SOLRODORGet falls back to placeholders.
					m_designer = LateGet(LateGet(Application, "COMAddIns"), "Item", AddinName);
				}
				catch (Exception) {
				}

				// connect to the report designer
				object x = this.Connector;
			}
			catch (Exception ex) {
				// Shows the full exception text, including the stack trace.
				MessageBox.Show(@"Error connecting to Report Designer: " + ex.ToString());
			}
		}

		public void OnDisconnection(Extensibility.ext_DisconnectMode RemoveMode, ref Array custom)
		{
			// https://bytes.com/topic/onenote/answers/899394-disconnecting-addin-applicationquit-event
			GC.Collect();
			// Collects and finalizes pending wrappers before the explicit releases below.
			GC.WaitForPendingFinalizers();
			if (m_connector != null)
			{
				// FinalReleaseComObject drops every reference count the wrapper holds.
				System.Runtime.InteropServices.Marshal.FinalReleaseComObject(m_connector);
			}
			if (m_designer != null)
			{
				System.Runtime.InteropServices.Marshal.FinalReleaseComObject(m_designer);
			}
			// After this, Connector returns null because m_designer is null too.
			m_connector = null;
			m_designer = null;
		}

		public void OnStartupComplete(ref Array custom)
		{
		}

		#endregion

	}

	#endregion

}
