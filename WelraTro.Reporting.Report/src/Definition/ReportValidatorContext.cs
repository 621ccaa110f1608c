/*
 * Bundles validator callbacks: a deprecation test and a display-name lookup for strings, and a
 * missing-expression test for node references.
 */
using System;


namespace WelraTro.Reporting.Report.Definition
{
	public class ReportValidatorContext
	{
		public Func<string, bool> IsDeprecated { get; set; }
		public Func<string, string> GetDisplayName { get; set; }
		public Func<NodeReference, bool> IsExpressionMissing { get; set; }
	}
}
