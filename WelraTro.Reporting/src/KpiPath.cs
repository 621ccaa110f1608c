/*
 * Parses and formats KPI references of the form {path.name} or {name}. The path is everything
 * before the first separator, and the name is the rest.
 */
using System;

namespace WelraTro.Reporting
{
	public struct KpiPath
	{
		public char PathSeparator;
		public string KpiName;
		public string Path;

		public KpiPath(string kpiName) : this(kpiName, null) { }

		public KpiPath(string kpiName, string path)
		{
			PathSeparator = '.';
			KpiName = kpiName;
			Path = path;
		}

		public static KpiPath Parse(string path)
		{
			return Parse(path, '.');
		}

		/// <summary>
		/// If the trimmed input does not start with '{', the result has only the separator set, so
		/// IsEmpty is true. "{Sales.Net.Margin}" gives Path "Sales" and KpiName "Net.Margin";
		/// "{Margin}" gives only KpiName.
		/// </summary>
		public static KpiPath Parse(string path, char pathSeparator)
		{
			var retval = new KpiPath { PathSeparator = pathSeparator };

			if (!string.IsNullOrEmpty(path) && path.Trim().StartsWith("{"))
			{
				path = path.Trim().Trim('{', '}');
				int dotIndex = path.IndexOf(pathSeparator);
				if (dotIndex > -1)
				{
					retval.Path = path.Substring(0, dotIndex);
					retval.KpiName = path.Substring(dotIndex + 1);
				}
				else
				{
					retval.KpiName = path;
				}
			}
			return retval;
		}

		/// <summary>
		/// Returns true if the name is empty
		/// </summary>
		public bool IsEmpty
		{
			get { return string.IsNullOrEmpty(KpiName); }
		}

		/// <summary>
		/// Returns true if there is a path, dependent but not the same as the name.
		/// </summary>
		public bool HasPath
		{
			get { return !string.IsNullOrEmpty(Path); }
		}

		public override string ToString()
		{
			// A default-constructed struct has separator '\0', so '.' is used in that case.
			return ToString(KpiName, Path, PathSeparator == '\0' ? '.' : PathSeparator);
		}

		public static string ToString(string expressionName, string path)
		{
			return ToString(expressionName, path, '.');
		}

		/// <summary>
		/// An empty name gives an empty string even when a path is set; ("Margin", "Sales", '.')
		/// gives "{Sales.Margin}".
		/// </summary>
		public static string ToString(string expressionName, string path, char pathSeparator)
		{
			if (string.IsNullOrEmpty(expressionName))
				return string.Empty;

			if (string.IsNullOrEmpty(path))
				return $"{{{expressionName}}}";
			else
				return $"{{{path}{pathSeparator}{expressionName}}}";
		}

		/// <summary>
		/// Uses only the argument, not the struct's fields.
		/// </summary>
		public string ToDisplayString(string selection)
		{
			if (string.IsNullOrEmpty(selection))
				selection = "- Missing Selection -";

			return $"({selection})";
		}
	}
}
