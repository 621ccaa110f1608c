/*
 * Builds and reads the brace-delimited tokens that expressions use for parameter references,
 * tree-node selections and period functions. Each Get...Token builder has a matching parser, so
 * text written by one can be read back by the other.
 */
using System;
using System.Text.RegularExpressions;

namespace WelraTro.Reporting.Rql
{
    public static class ExpressionTokens
    {
        public const string PeriodCalc = "PeriodCalc";
        public const string DrillSource = "DrillSource";
        public const string Globals = "Globals";
        public const string Tree = "Tree";
        public const string Expression = "Expression";
        public static readonly Regex ParametersRegex = new Regex(@"{@([^+-]*).*}");

        public static string GetParameterToken(string parameterName, bool treeLink = false)
        {
            return string.Concat("{@", parameterName, treeLink ? "#Tree}" : "}");
        }
        /// <summary>
        /// Reverses GetParameterToken: removes "#Tree", surrounding spaces and braces, then the
        /// leading "@". Text that does not start with "{" or lacks "@" returns null.
        /// </summary>
        public static string GetParameterName(string parameterToken, bool treeLink = false)
        {
            if (!string.IsNullOrEmpty(parameterToken) && parameterToken.Trim().StartsWith("{"))
            {
                parameterToken = parameterToken.Replace("#Tree", string.Empty).Trim().Trim(new [] { '{', '}' });
                if (parameterToken.StartsWith("@"))
                    return parameterToken.Substring(1);
            }
            return null;
        }
        public static TreeNodeSelection ParseTreeNodeToken(string formula)
        {
            var s = new TreeNodeSelection();
            // A null or empty formula returns an empty selection rather than null.
            if (string.IsNullOrEmpty(formula))
                return s;
            const RegexOptions options = RegexOptions.ExplicitCapture | RegexOptions.IgnoreCase;
            // Tried first: "(Region,Country)" or "(Region,Country,1,3,True)" fills Dim and Par
            // plus the optional levels and flag. A tree form such as "(Region,7,Root)" fails here
            // because its third item is not a number.
            var matchSimpleTreeNode = Regex.Match(formula, @"\((?<Dim>[^,]+?),(?<Par>[^,]+?)\)|\((?<Dim>[^,]+?),(?<Par>[^,]+?),(?<From>[-]?\d+?),(?<To>[-]?\d+?),?(?<Abs>TRUE|FALSE)?\)", options);
            if (matchSimpleTreeNode.Success)
            {
                s.Dimension = matchSimpleTreeNode.Groups["Dim"].Value;
                s.ParameterName = matchSimpleTreeNode.Groups["Par"].Value;
                if (matchSimpleTreeNode.Groups["From"].Success)
                {
                    s.FromLevel = int.Parse(matchSimpleTreeNode.Groups["From"].Value);
                    s.ToLevel = int.Parse(matchSimpleTreeNode.Groups["To"].Value);
                }
                if (matchSimpleTreeNode.Groups["Abs"].Success)
                {
                    // bool.Parse ignores case, so the ",True" written by GetTreeNodeToken parses
                    // back too.
                    s.Absolute = bool.Parse(matchSimpleTreeNode.Groups["Abs"].Value);
                }
            }
            else
            {
                // Tree form: a dimension, a numeric tree id, a base node, then optional levels.
                // This pattern has no Par group, so ParameterName is set to an empty string here.
                var match = Regex.Match(formula, @"\((?<Dim>[^,]+?),(?<Tree>[-]?\d+?),(?<Base>[-]?\w+?)\)|\((?<Dim>[^,]+?),(?<Tree>[-]?\d+?),(?<Base>[-]?\w+?),(?<From>[-]?\d+?),(?<To>[-]?\d+?),?(?<Abs>TRUE|FALSE)?\)", options);
                if (match.Success)
                {
                    s.Dimension = match.Groups["Dim"].Value;
                    s.ParameterName = match.Groups["Par"].Value;
                    s.TreeId = match.Groups[Tree].Value;
                    s.BaseNode = match.Groups["Base"].Value;
                    if (match.Groups["From"].Success)
                    {
                        s.FromLevel = int.Parse(match.Groups["From"].Value);
                        s.ToLevel = int.Parse(match.Groups["To"].Value);
                    }
                    if (match.Groups["Abs"].Success)
                    {
                        s.Absolute = bool.Parse(match.Groups["Abs"].Value);
                    }
                }
            }
            return s;
        }
        public static string GetTreeNodeToken(TreeNodeSelection formula)
        {
            return GetTreeNodeToken(formula.TreeId, formula.Dimension, formula.BaseNode, formula.ParameterName, formula.FromLevel, formula.ToLevel, formula.Absolute);
        }
        public static string GetTreeNodeToken(string treeId, string dimensionName, string baseNode, string parameterName = null, int? fromLevel = null, int? toLevel = null, bool absolute = false)
        {
            var expr = "{Tree.Select(" + dimensionName + ",";
            // A parameter name takes priority, and the tree id and base node are then left out.
            if (!string.IsNullOrEmpty(parameterName))
                expr += parameterName;
            else
                expr += treeId + "," + baseNode;

            // Levels are written only when at least one is set, and a missing one defaults to 0 or
            // 99. Dimension "Region", tree "7", base "Root" and toLevel 2 give
            // "{Tree.Select(Region,7,Root,0,2)}". Absolute is dropped when no level is set.
            if (fromLevel != null || toLevel != null)
            {
                expr += string.Format(",{0},{1}", fromLevel ?? 0, toLevel ?? 99);
                if (absolute)
                    expr += ",True";
            }
            return expr + ")}";
        }

        public static string GetTreeSelectToken(string parameterName)
        {
            return "{Tree.SelectTree(" + parameterName + ")}";
        }

        public static string GetPeriodFunctionToken(string functionName, string parameterName = null)
        {
            return string.IsNullOrEmpty(parameterName) ? ("{PeriodCalc.GetFunction(" + functionName + ")}") : ("{PeriodCalc.GetFunction(" + functionName + ", @" + parameterName + ")}");
        }
        /// <summary>
        /// IgnorePatternWhitespace drops the spaces, so the tail is either ")" or a comma, the
        /// argument and ")". The pattern is anchored at the start only.
        /// </summary>
        const string PeriodFunctionRegex = @"^{PeriodCalc\.GetFunction\(([a-zA-Z0-9]+)([)] | [,](.+)[)])}";

        public static bool GetPeriodFunction(string expression, out string functionName, out string parameterName)
        {
            if (expression != null)
            {
                var match = Regex.Match(expression, PeriodFunctionRegex, RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
                if (match.Success)
                {
                    functionName = match.Groups[1].Value.Trim();
                    // "{PeriodCalc.GetFunction(YTD, @Year)}" yields "YTD" and "Year". Without an
                    // argument group 3 is empty, so parameterName becomes an empty string, not
                    // null.
                    parameterName = match.Groups[3].Value.Trim().TrimStart(new char[] { '@' });
                    return true;
                }
            }
            functionName = null;
            parameterName = null;
            return false;
        }
    }
}
