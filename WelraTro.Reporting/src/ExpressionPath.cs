using System;
using System.Linq;

namespace WelraTro.Reporting
{
	/// <summary>
	/// A value type, so default instances have a PathSeparator of 0; ToString substitutes '.' for
	/// it.
	/// </summary>
	public struct ExpressionPath
	{
		private const char DefaultSeparator = '.';

		#region Constructors
		#region ExpressionPath(string expressionName)
		/// <summary>
		/// Creates a new instance of the <see cref="ExpressionPath"/> class.
		/// </summary>
		/// <param name="expressionName">Name of the expression.</param>
		public ExpressionPath(string expressionName)
			: this(expressionName, null)
		{
		}
		#endregion
		#region ExpressionPath(string expressionName, string path)
		/// <summary>
		/// Creates a new instance of the <see cref="ExpressionPath"/> class.
		/// </summary>
		/// <param name="expressionName">Name of the expression.</param>
		/// <param name="path">Name of the expression set.</param>
		public ExpressionPath(string expressionName, string path)
			: this()
		{
			this.PathSeparator = '.';
			this.ExpressionName = expressionName;
			this.ExpressionSetName = path;
		}
		#endregion 
		#endregion

		#region Properties

		#region ExpressionName

		/// <summary>
		/// Gets or sets the name of the expression.
		/// </summary>
		public string ExpressionName { get; set; }
		#endregion
		#region ExpressionSetName

		/// <summary>
		/// Gets or sets the name of the expression set.
		/// </summary>
		public string ExpressionSetName { get; set; }
		#endregion
		#region PathSeparator
		/// <summary>
		/// Optional expression path separator.
		/// </summary>
		public char PathSeparator { get; set; }
		#endregion
		#region IsEmpty

		/// <summary>
		/// Gets a flag determining whether this path is an empty reference.
		/// </summary>
		public bool IsEmpty
		{
			get { return String.IsNullOrEmpty(ExpressionName); }
		}
		#endregion
		#region HasPath

		/// <summary>
		/// Gets a flag determining whether this path has an expression list defined.
		/// </summary>
		public bool HasPath
		{
			get { return !String.IsNullOrEmpty(ExpressionSetName); }
		}
		#endregion 
		#endregion

		#region Parse

		/// <summary>
		/// Gets an expression path from the specified path.
		/// </summary>
		/// <param name="path">Path to convert.</param>
		/// <returns>An expression path.</returns>
		public static ExpressionPath Parse(String path)
		{
			return Parse(path, '.');
		} 

		/// <summary>
		/// Gets an expression path from the specified path.
		/// </summary>
		/// <param name="path">Path to convert.</param>
		/// <param name="pathSeparator">Character used to separate the custom list name from the expression name.</param>
		/// <returns>An expression path.</returns>
		public static ExpressionPath Parse(String path, char pathSeparator)
		{
			var info = new ExpressionPath { PathSeparator = pathSeparator };
			// Only input starting with "{" is parsed; anything else gives an empty path where
			// IsEmpty is true.
			if (!String.IsNullOrEmpty(path) && path.Trim().StartsWith("{"))
			{
				// Splits at the first separator only: "{Set.A.B}" gives set "Set" and name "A.B".
				path = path.Trim().Trim('{', '}');
				int index = path.IndexOf(pathSeparator);
				if (index > -1)
				{
					info.ExpressionSetName = path.Substring(0, index);
					info.ExpressionName = path.Substring(index + 1);
				}
				else
				{
					info.ExpressionName = path;
				}
			}
			return info;
		}
		#endregion

		#region ToString
		/// <summary>
		/// Gets the conditional expression from the specified expression name.
		/// </summary>
		/// <param name="expressionName">Name of the expression.</param>
		/// <param name="path">Name of the path.</param>
		/// <returns></returns>
		public static string ToString(string expressionName, string path)
		{
			return ToString(expressionName, path, '.');
		}

		/// <summary>
		/// Gets the conditional expression from the specified expression name.
		/// </summary>
		/// <param name="expressionName">Name of the expression.</param>
		/// <param name="path">Name of the path.</param>
		/// <param name="pathSeparator">Path separator.</param>
		/// <returns></returns>
		public static string ToString(string expressionName, string path, char pathSeparator)
		{
			// An empty name yields an empty string even when a path is given.
			if (string.IsNullOrEmpty(expressionName))
			{
				return string.Empty;
			}

			if (string.IsNullOrEmpty(path))
			{
				return string.Format("{{{0}}}", expressionName);
			}

			// The name comes before the path: ("Exp", "Set") yields "{Exp.Set}", the reverse of
			// the order Parse reads.
			return string.Format("{{{0}{1}{2}}}", expressionName, pathSeparator, path);
		}

		/// <summary>
		/// The selection is wrapped in parentheses with a placeholder when empty; the path itself
		/// is not used.
		/// </summary>
		public string ToDisplayString(string selection)
		{
			if (String.IsNullOrEmpty(selection))
			{
				selection = "- Missing Selection -";
			}
			return string.Format("({0})", selection);
		}
		#endregion

		public override string ToString()
		{
			char separator = PathSeparator == 0 ? '.' : PathSeparator;
			if (HasPath && !IsEmpty)
			{
				return string.Format("{{{0}{1}{2}}}", ExpressionSetName, separator, ExpressionName);
			}
			return ToString(ExpressionName, ExpressionSetName, separator);
		}
	}
}
