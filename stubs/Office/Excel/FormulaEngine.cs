// Stand-in for Excel's calculation of worksheet functions from automation add-ins; other formulas keep their text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Excel
{
    internal static class FormulaEngine
    {
        static readonly Regex s_call = new Regex(@"^\s*([A-Za-z_][\w.]*)\s*\((.*)\)\s*$", RegexOptions.Singleline);
        static readonly Regex s_ref = new Regex(@"(?<![\w.!$'])(\$?)([A-Z]{1,3})(\$?)(\d+)(?![\w(!])", RegexOptions.IgnoreCase);

        internal static object Evaluate(Worksheet ws, int row, int column, string formula)
        {
            object result;
            return Call(ws, formula.Substring(1), out result) ? result : formula;
        }

        static bool Call(Worksheet ws, string text, out object result)
        {
            result = null;
            var m = s_call.Match(text);
            if (!m.Success)
                return false;
            foreach (var addIn in ws.Application.AutomationAddIns)
            {
                var args = m.Groups[2].Value.Trim().Length == 0 ? new string[0] : SplitArgs(m.Groups[2].Value, ws.Application.ListSeparator[0]).ToArray();
                var method = addIn.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(x => string.Equals(x.Name, m.Groups[1].Value, StringComparison.OrdinalIgnoreCase) && x.GetParameters().Length >= args.Length);
                if (method == null)
                    continue;
                try
                {
                    var parameters = method.GetParameters();
                    var values = parameters.Select((p, i) => Convert(ws, i < args.Length ? args[i] : string.Empty, p)).ToArray();
                    result = method.Invoke(addIn, values);
                }
                catch (Exception)
                {
                    // A failing call yields the text #VALUE! here, whereas Excel stores an error
                    // value that automation reads back as an integer error code. An unknown name
                    // in an argument also ends here, because Convert runs inside this try, instead
                    // of giving Excel's #NAME?.
                    result = "#VALUE!";
                }
                return true;
            }
            return false;
        }

        static object Convert(Worksheet ws, string arg, ParameterInfo p)
        {
            arg = arg.Trim();
            object value;
            double number;
            if (arg.Length == 0)
                return p.HasDefaultValue ? p.DefaultValue : Type.Missing;
            if (arg.StartsWith("\"") && arg.EndsWith("\"") && arg.Length > 1)
                value = arg.Substring(1, arg.Length - 2).Replace("\"\"", "\"");
            else if (double.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                value = number;
            else if (arg.Equals("TRUE", StringComparison.OrdinalIgnoreCase) || arg.Equals("FALSE", StringComparison.OrdinalIgnoreCase))
                value = bool.Parse(arg);
            else if (!Call(ws, arg, out value))
                value = Range.Parse(ws.Parent, ws, arg) ?? throw new ArgumentException("#NAME? " + arg);
            if (value is Range range && p.ParameterType != typeof(object))
                value = range.Value2;
            return p.ParameterType == typeof(object) || value == null ? value : System.Convert.ChangeType(value, p.ParameterType, CultureInfo.InvariantCulture);
        }

        internal static IEnumerable<string> SplitArgs(string text, char separator)
        {
            int depth = 0, start = 0;
            char quote = '\0';
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                if (quote != '\0')
                    quote = ch == quote ? '\0' : quote;
                else if (ch == '"' || ch == '\'')
                    quote = ch;
                else if (ch == '(')
                    depth++;
                else if (ch == ')')
                    depth--;
                else if (ch == separator && depth == 0)
                {
                    yield return text.Substring(start, i - start);
                    start = i + 1;
                }
            }
            yield return text.Substring(start);
        }

        internal static string Move(string formula, int rows, int columns)
        {
            var parts = formula.Split('"');
            for (int i = 0; i < parts.Length; i += 2)
                parts[i] = s_ref.Replace(parts[i], m =>
                {
                    int column = m.Groups[2].Value.ToUpperInvariant().Aggregate(0, (n, ch) => n * 26 + ch - 'A' + 1) + (m.Groups[1].Length == 0 ? columns : 0);
                    int row = int.Parse(m.Groups[4].Value) + (m.Groups[3].Length == 0 ? rows : 0);
                    return column < 1 || row < 1 ? "#REF!" : m.Groups[1].Value + Range.ColumnName(column) + m.Groups[3].Value + row;
                });
            return string.Join("\"", parts);
        }
    }
}
