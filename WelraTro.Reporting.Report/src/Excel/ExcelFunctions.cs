using System;
using System.Text.RegularExpressions;

namespace WelraTro.Reporting.Report.Excel
{
	public class ExcelFunctions
	{
		/// <summary>
		/// Matches the product functions SOLRODORPar, SOLRODORRef, SOLRODORFunc and SOLRODORGet, each with an optional
		/// leading "@". The patterns expect a comma between arguments, so text built with another
		/// list separator will not match. SOLRODORRef takes either a cell address or a "#..." token,
		/// plus an optional type from 0 to 3.
		/// </summary>
		private const string FormatParams = @"(?<Function>\@?SOLRODORPar)\(\""(?<Name>.+?)\""\)|(?<Function>\@?SOLRODORRef)\((?<Range>[a-z$]+\d+|#[^)]+),?(?<Type>[0-3])?\)|(?<Function>\@?SOLRODORFunc)\(\""(?<Name>.+?)\""\)|(?<Function>\@?SOLRODORGet)\(\""(?<Dimension>.+?)\"",\""(?<Attribute>.+?)\"",?(?<IsTree>TRUE|FALSE)?\)";
		public static readonly Regex RegexParams =
			new Regex(FormatParams,
				RegexOptions.IgnoreCase |
				RegexOptions.Compiled |
				RegexOptions.Singleline |
				RegexOptions.CultureInvariant);

		public static readonly ExcelFunctions Invariant; 
		public static ExcelFunctions Localized;

		static ExcelFunctions()
		{
			// Both instances start out as the same comma-separated object. Assigning Localized
			// later does not change Invariant.
			Invariant = Localized = new ExcelFunctions(ExcelConstants.SystemListSeparator);
		}

		public ExcelFunctions(string listSeparator)
		{
			ListSeparator = listSeparator;
			Function  = @"{0}SOLRODORFunc(""{1}""){3}";
			Reference = @"{0}SOLRODORRef({1}){3}";
			// In each format string, {0} is the prefix, {1} and {2} are the arguments and {3} is
			// the suffix. The list separator is fixed into the text when this constructor runs.
			Reference2 = @"{0}SOLRODORRef({1}" + listSeparator + @"{2}){3}";
			Parameter = @"{0}SOLRODORPar(""{1}""){3}";
			Get = @"{0}SOLRODORGet(""{1}""" + listSeparator + @"""{2}""){3}";
		}

		public string ListSeparator { get; }
		private string Function { get; }
		private string Reference { get; }
		private string Reference2 { get; }
		private string Parameter { get; }
		private string Get { get; }

		public string GetFormula(ExcelFunctionType type, string arg1)
		{
			return GetFormula(type, arg1, null);
		}
		
		public string GetFormula(ExcelFunctionType type, string arg1, string arg2)
		{
			return GetFormula(type, "=", arg1, arg2, null);
		}

		public string GetFormula(ExcelFunctionType type, string prefix, string arg1, string arg2, string suffix)
		{
			string format = null;
			
			switch (type)
			{
				case ExcelFunctionType.Get:
					format = Get;
					break;
				case ExcelFunctionType.Reference:
					// When a second argument is given, the two-argument form of SOLRODORRef is used.
					format = (arg2 == null) ? Reference : Reference2;
					break;
				case ExcelFunctionType.Parameter:
					format = Parameter;
					break;
				case ExcelFunctionType.Function:
					format = Function;
					break;
			}

			// For a type that is not handled above, format stays null and string.Format throws
			// ArgumentNullException.
			return string.Format(format, prefix, arg1, arg2, suffix);
		}

		public string GetSumFormula(string arg1)
		{
			// Don't localize SUM.. It hasn't been since Excel 3.
			return GetFormula(ExcelFunctionType.Reference, "=SUM(", arg1, null, ")");
		}		
	}
}
