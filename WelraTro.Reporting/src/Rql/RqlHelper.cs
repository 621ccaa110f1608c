using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using WelraTro.Toolkit;

namespace WelraTro.Reporting.Rql
{
	public static class RqlHelper
	{
		/// <summary>Fix RQL condition sequence to meet logical requirements</summary>
		/// <param name="list">Condition sequence to be fixed</param>
		public static void Validate(IEnumerable<IRqlCondition> list)
		{
			var parenthesesStack = new Stack<IRqlCondition>();

			var mFirst = true;

			foreach (var item in list)
			{
				// second item must hold logic condition
				var hasBody = item.HasBody;
				if (mFirst)
				{
					item.LogicalOperator &= RqlLogicalOperator.Not;
					if (hasBody)
					{ // found first element with body
						mFirst = false;
					}
					// All other items processed after first item assigned
				}
				else
				{
					if (hasBody)
					{ // check if logical operator present
						if (item.LogicalOperator == RqlLogicalOperator.None || item.LogicalOperator == RqlLogicalOperator.Not)
						{
							item.LogicalOperator |= RqlLogicalOperator.And;
						}
					}
					else if (item.LogicalOperator > RqlLogicalOperator.None)
					{ // Cleaning up item logical operator informantion because of missing filter body
						mFirst = true;
					}
				}
				// Keep track parenthesis
				if (item.Parenthesis.HasFlag(RqlParenthesis.Left))
				{
					parenthesesStack.Push(item);
				}
				if (item.Parenthesis.HasFlag(RqlParenthesis.Right))
				{
					if (parenthesesStack.Count > 0)
					{ // Valid parenthesis
						parenthesesStack.Pop();
					}
					else
					{ // remove invalid parenthesis
						item.Parenthesis = RqlParenthesis.None;
					}
				}
			}
			// Handle case when not all parenthesis had a scope
			while (parenthesesStack.Count > 0)
			{
				parenthesesStack.Pop().Parenthesis = RqlParenthesis.None;
			}
		}

		public static string MakeCondition(object val, bool useQuote = true)
		{
			if (val == null)
				return string.Empty;

			var list = val as Array;
			if (list != null)
			{
				var arr = list.Cast<object>().Select(item => MakeCondition(item, useQuote));
				return string.Join(",", arr);
			}

			var kvp = val as NameValueItem;
			if (kvp != null)
			{ // When it comes to applying a filter on tree combo items Value is the interesting part, not the description
				// A null value becomes the literal NULL, which is not quoted.
				return MakeCondition(kvp.Value ?? "NULL", useQuote);
			}

			if (val is DateTime)
				return "'" + TypeUtils.ToString(val).Substring(0, 10) + "'"; // 2013-02-26T00:00:00.000Z > 2013-02-26
			// A string with no quote is split on commas and each part is quoted, so "a,b" becomes
			// "'a','b'". A string that already has quotes goes to the value-list parser.
			if ((val is string) && !((string)val).Contains("'"))
			{
				var arr = ((string)val).Split(',').Select(s => Quote(s, useQuote));
				return string.Join(",", arr.ToArray());
			}
			return Quote(val, useQuote);
		}


		public static string Quote(object o, bool quoteStrings)
		{
			if (quoteStrings)
			{
				var s = o as string;
				if (s != null)
				{
					var t = s.ToLower().Trim();
					// "*" and "null", in any case, are passed through unquoted.
					if ((t == "*") || (t == "null"))
						return s;
					return QuoteValueList(s);
				}
			}
			return TypeUtils.ToString(o);
		}

		public static string QuoteRange(string s)
		{
			// Range and list separators are put outside the quotes, so "1:5" becomes "'1':'5'".
			return Quote(s, i => i.Replace(":", "':'").Replace(",", "','"));
		}

		public static string Quote(string s, Func<string, string> fct = null)
		{
			// Text that starts with ' or { is taken as already quoted and returned unchanged.
			if (s.StartsWith("'") || s.StartsWith("{"))
				return s;
			s = s.Replace("'", "''");
			return "'" + (fct == null ? s : fct(s)) + "'";
		}

		public static bool CheckAllOrMultiple(string val)
		{
			if (val.Trim() == RqlCondition.AllSelection)
				return true;
			return RangeBuilder.ToRange(val, '\'').IsMultiple;
		}

		/// <summary>
		/// Splits on , and :, quotes each plain part, and copies '...' and {...} spans unchanged.
		/// If a span is not closed, or closes at the very end, the scan stops and the rest goes
		/// through QuoteRql as one piece.
		/// </summary>
		public static string QuoteValueList(string s)
		{
			if (string.IsNullOrEmpty(s))
				return "''";

			var buf = new StringBuilder();
			int i = 0, len = s.Length;
			while (true)
			{
				int j = s.IndexOfAny(new[] { ',', '\'', ':', '{' }, i);
				if (j < 0)
					break;

				char c = s[j];
				if (c == '\'')
				{
					j = s.IndexOf('\'', j + 1);
					if (j < 0 || j == len - 1)
						break;
					buf.Append(s.Substring(i, j - i + 1));
					c = s[j + 1];
					if (c != '\'')
					{
						buf.Append(c);
						++j;
					}
				}
				else if (c == '{')
				{
					j = s.IndexOf('}', j + 1);
					if (j < 0 || j == len - 1)
						break;
					buf.Append(s.Substring(i, j - i + 2));
					++j;
				}
				else
				{
					buf.Append(QuoteRql(s.Substring(i, j - i))).Append(c);
				}
				i = j + 1;
			}

			buf.Append(QuoteRql(s.Substring(i)));
			return buf.ToString();
		}


		private static string QuoteRql(string s)
		{
			// Surrounding double quotes are stripped before single quoting.
			if (s.StartsWith("\"") && s.EndsWith("\""))
			{
				s = s.Substring(1, s.Length - 2);
			}
			return (s == "*") || s.Equals("null", StringComparison.InvariantCultureIgnoreCase) ? s : Quote(s, null);
		}
	}
}
