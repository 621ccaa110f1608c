/*
 * An extension that flattens an expression container's filter groups into the dimension names of
 * their filters.
 */
using System.Collections.Generic;
using System.Linq;

namespace WelraTro.Reporting.Expressions
{
	public static class ExpressionContainerExtensions
	{
		public static IEnumerable<string> GetDimensionNames(this IExpressionContainer expression)
		{
			// Names are not deduplicated, so a dimension used by two filters appears twice.
			return expression.FilterGroups.SelectMany(fg => fg.Filters.Select(f => f.DimensionName));
		}
	}
}
