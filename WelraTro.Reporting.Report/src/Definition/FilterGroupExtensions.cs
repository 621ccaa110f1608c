/*
 * Finds the filter group whose conditions mention a given parameter, using a substring test on
 * each filter's Condition.
 */
using System.Linq;
using WelraTro.Reporting.Rql;

namespace WelraTro.Reporting.Report.Definition
{
    public static class FilterGroupExtensions
    {
        static bool ContainsExpression(this ExpressionInfo filter, string expression)
        {
            // A null Condition counts as no match instead of throwing.
            return filter.Condition?.Contains(expression) ?? false;
        }

        public static ExpressionInfoGroup FindFilterGroupByParameterName(this ExpressionInfoGroupCollection filterGroups, string parameterName)
        {
            // The token comes from ExpressionTokens.GetParameterToken with false as its second
            // argument. The result is the first group that has any filter containing it, or null.
            string cond = ExpressionTokens.GetParameterToken(parameterName, false);
            return filterGroups.FirstOrDefault(fg => fg.Filters.Any(f => f.ContainsExpression(cond)));
        }
    }
}
