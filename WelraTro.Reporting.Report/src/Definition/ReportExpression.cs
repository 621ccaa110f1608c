/*
 * An expression type with no members, and a list of it with nothing beyond List's own.
 */
using System.Xml.Serialization;

namespace WelraTro.Reporting.Report.Definition
{
	public class ReportExpression
	{
	}

	public class ReportExpressionCollection : System.Collections.Generic.List<ReportExpression>
	{

		public ReportExpressionCollection()
		{
		}
	}
}
