/*
 * String helpers for counting, splitting, cleaning, casing and parsing text. Most are single LINQ
 * or string calls; Divide and SplitAndKeep walk the string themselves, and ToKeyValuePair hands
 * each value to Converter for typing.
 */
namespace WelraTro.Toolkit.Text
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Text.RegularExpressions;

	public static class StringExtensions
	{
		public static int CountChar (this string str, char c)
		{
			var count = 0;
			for (var i = 0; i < str.Length; i++)
			{
				if (str [i] == c)
				{
					count++;
				}
			}
			return count;
		}
		/// <summary>
		/// Splits at the delimiter nearest the middle, searching left first, then right. For
		/// "ab.cd.ef" the middle is index 4, the left scan stops at 2, giving "ab" and "cd.ef". A
		/// delimiter at index 0 is never chosen, so ".abc" returns false.
		/// </summary>
		public static bool Divide (this string str, char delimiter, out string left, out string right)
		{
			if (string.IsNullOrEmpty (str))
			{
				left = str;
				right = string.Empty;
				return false;
			}
			var middle = str.Length / 2;
			var index = middle;
			while (index > 0 && str [index] != delimiter)
				index--;
			if (index == 0)
			{
				// Starts past middle because the left scan already checked it.
				index = middle + 1;
				while (index < str.Length && str [index] != delimiter)
					index++;
				if (index == str.Length)
				{
					left = str;
					right = string.Empty;
					return false;
				}
			}
			left = str.Substring (0, index);
			right = str.Substring (index + 1);
			return true;
		}

		public static string EscapeFormatString (this string str)
		{
			// Doubles braces so string.Format prints them literally; null stays null.
			return str?.Replace ("{", "{{").Replace ("}", "}}");
		}

		public static string ReplaceAll (this string str, char[] charsToReplace, char replacementChar)
		{
		    return charsToReplace.Aggregate(str, (s, ch) => s.Replace(ch, replacementChar));
		}

		public static string Remove (this string str, params char [] chars)
		{
			return new string (str.Where (c => !chars.Contains (c)).ToArray ());
		}

		public static string NormalizeWhiteSpace (this string str, char replaceChar = ' ')
		{
			var isFirst = true;
			// Trims, maps whitespace to replaceChar, then keeps a replaceChar only after a
			// non-replaceChar, collapsing runs: "a \t b" becomes "a b". Existing replaceChar runs
			// collapse too. The filter's captured flag requires one pass, which ToArray gives.
			return new string (str.Trim ().Select (c => char.IsWhiteSpace (c) ? replaceChar : c).Where (c =>
			{
				var isP = c == replaceChar;
				var result = isFirst || !isP;
				isFirst = !isP;
				return result;
			}).ToArray ());
			
		}

		public static IEnumerable<KeyValuePair<TKey, TValue>> ToKeyValuePair<TKey, TValue> (this string items, char itemSeparator = ',', char keyValueSeparator = '=')
		{
			if (string.IsNullOrEmpty (items))
			{
				return Enumerable.Empty<KeyValuePair<TKey, TValue>> ();
			}
			// Select is lazy, so a malformed item throws only when enumerated. "a=1, b=2" yields
			// (a,1) and (b,2) after trimming.
			return items.Split (new [] { itemSeparator }, StringSplitOptions.RemoveEmptyEntries).Select (item => CreateKeyValuePair<TKey, TValue> (item, keyValueSeparator));
		}

		private static KeyValuePair<TKey, TValue> CreateKeyValuePair<TKey, TValue> (string item, char separator)
		{
			var parts = item.Split (separator);
			// A value containing the separator, such as "a=b=c", splits into three parts and is
			// rejected.
			if (parts.Length != 2)
			{
				throw new InvalidOperationException ("Item must be in the following format: <name>" + separator + "<value>");
			}
			return new KeyValuePair<TKey, TValue> (Converter.ConvertTo<TKey> (parts [0].Trim ()), Converter.ConvertTo<TValue> (parts [1].Trim ()));
		}

        public static bool EndsWithExpression(this string input, string regEx, bool ignoreCase = false)
		{
			var pattern = regEx;
            var o = ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None;
            // The group keeps alternation anchored at the end: "jpg|png" becomes ".*(?:jpg|png)$".
            // A new Regex is built on every call.
            var rg = new Regex(".*(?:" + pattern + ")$", o);
            return rg.IsMatch (input);
		}
	
		/// <summary>
		/// Applies each delimiter in turn to every piece so far, keeping delimiters as pieces and
		/// dropping empty text. "a+b-c" with "+" then "-" gives a, +, b, -, c; "++" with "+" gives
		/// +, +.
		/// </summary>
		public static IEnumerable<string> SplitAndKeep(this string s, params string[] delims)
		{
		    var split = new List<string> { s };

		    foreach (var d in delims)
		    {
		        var newSplit = new List<string>();
				
				foreach (var sp in split)
				{
				    var current = sp.Split(new[] {d}, StringSplitOptions.None);

		            for (var i = 0; i < current.Length; i++)
                    {
                        if (current[i] != string.Empty)
                            newSplit.Add(current[i]);

                        if (i != current.Length - 1)
                            newSplit.Add(d);
                    }
				}

				split = newSplit;
		    }
			
		    return split;
		}

		public static string ToCamelCase(this string name)
		{
			// Lowers the first character of each dot segment: "Foo.BarBaz" becomes "foo.barBaz".
			return name == null ? null : string.Join(".", name.Split('.').Select(n => n.Length == 0 ? n : char.ToLower(n[0], CultureInfo.InvariantCulture) + n.Substring(1)));
		}
	}
}
