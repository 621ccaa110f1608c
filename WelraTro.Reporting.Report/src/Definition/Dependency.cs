using System.Xml.Serialization;

namespace WelraTro.Reporting.Report.Definition
{
	/// <summary>
	/// Stores information about parameters that depend on others.
	/// </summary>
	public class Dependency
	{
		
		/// <summary>
		/// The name is serialized as the element's text content, not as an attribute.
		/// </summary>
		[XmlText]
		public string ParameterName { get; set; }

		public Dependency()
		{ }		

	}
}
