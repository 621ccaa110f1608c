/*
 * Helpers over filter expressions. They render groups or collections as condition text through an
 * RqlStatement, test string prefixes, and query groups by dimension, attribute or visibility. They
 * also edit flat filter lists, where parentheses and logical operators are fields stored on each
 * item. RemoveAttributes walks a list backwards and splits it into top-level segments by tracking
 * parenthesis depth and Or operators, then drops whole segments. AddSurroundingParentheses calls
 * HasSurroundingParentheses first, so a list already wrapped as one block is not wrapped twice.
 */
using System.Collections.Generic;
using WelraTro.Reporting.Rql;
using System.Linq;
using System;

namespace WelraTro.Reporting
{
	public static class ExpressionInfoExtensions
	{
		public static string GetConditions(this IEnumerable<ExpressionInfoGroup> groups)
		{
			var statement = new RqlStatement();
			statement.AddConditions(groups);
			// The rendered statement text is passed through Conditions.RemoveKeyword before it is
			// returned.
			return statement.Conditions.RemoveKeyword(statement.ToString());
		}

		public static string GetConditions(this ExpressionInfoCollection expressions)
		{
			RqlStatement statement = expressions.GetConditionStatement();
			return statement.Conditions.RemoveKeyword(statement.ToString());
		}

		public static RqlStatement GetConditionStatement(this ExpressionInfoCollection expressions)
		{
			RqlStatement statement = new RqlStatement();
			statement.AddConditions(expressions);
			return statement;
		}
		#region Period Calc

		public static bool IsPeriodCalc(string expression)
		{
			return !String.IsNullOrEmpty(expression) && expression.Trim().StartsWith("{PeriodCalc");
		}
		#endregion
		#region Drill Support Expressions

		public static bool IsDrillSource(string expression)
		{
			return !String.IsNullOrEmpty(expression) && expression.Trim().StartsWith("{DrillSource");
		}
		#endregion

		public static bool HasDimension(this ExpressionInfoGroup group, IEnumerable<string> relatedDims)
		{
			return group.Filters.Any(filter => relatedDims.Contains(filter.DimensionName));
		}

		public static bool HasAttribute(this ExpressionInfoGroup group, string dimensionName, string attrName)
		{
			// A null or empty attrName matches any filter on the dimension.
			return group.Filters.Any(filter => filter.DimensionName == dimensionName && (String.IsNullOrEmpty(attrName) || filter.Name == attrName));
		}

		public static bool HasVisibleFilters(this ExpressionInfoGroup group)
		{
			return group.Filters.Any(filter => !filter.Hidden);
		}

		public static void RemoveAttributes(this ExpressionInfoCollection attributes, ExpressionInfoCollection attributesToRemove)
		{
			foreach (AttributeInfo attribute in attributesToRemove)
			{
				RemoveAttribute(attributes, attribute);
			} 
		}

		/// <summary>
		/// Walking backwards, Right raises the depth and Left lowers it. A parenthesised block, and
		/// any items joined by Or or OrNot, fold into the segment that starts at the next non-Or
		/// item at depth zero. Only that starting item's UniqueName is compared, and a match
		/// removes the segment up to previousStart. Example: removing B from [A, B And, C Or]: C is
		/// skipped, B starts segment [1,3), and RemoveRange(1, 2) drops B and C, leaving [A].
		/// </summary>
		private static void RemoveAttribute(ExpressionInfoCollection attributes, AttributeInfo attribute)
		{
			bool remove = false;
			int parenthesisCount = 0;
			int previousStart = attributes.Count;
			string attrId = attribute.UniqueName;

			for (int i = previousStart - 1; i >= 0; i--)
			{
				ExpressionInfo current = attributes[i];
				if (current.Parenthesis == RqlParenthesis.Right)
				{
					parenthesisCount++;
				}
				else if (current.Parenthesis == RqlParenthesis.Left)
				{
					parenthesisCount--;
				}
				
				//don't remove logical group
				if (parenthesisCount <= 0 && current.LogicalOperator != RqlLogicalOperator.Or && current.LogicalOperator != RqlLogicalOperator.OrNot)
				{
					remove |= current.UniqueName == attrId;
					if (remove)
					{
						attributes.RemoveRange(i, previousStart - i);
						remove = false;
					}
					previousStart = i;
				}
			}
		}

		public static bool HasSurroundingParentheses(this IEnumerable<ExpressionInfo> filters)
		{
			if (filters == null)
			{
				return false;
			}
			var arr = filters as ExpressionInfo[] ?? filters.ToArray();
			// The last element is never inspected. The list counts as wrapped when it opens with
			// Left and the depth never returns to zero before the end. Example: [Left, A, Right,
			// Left Or, B, Right] reaches zero at index 2 and returns false.
			if (arr.Length == 0 || arr[0].Parenthesis != RqlParenthesis.Left)
			{
				return false;
			}
			int p = 1;
			for (int i = 1; i < arr.Length - 1; i++)
			{
				switch (arr[i].Parenthesis)
				{
					case RqlParenthesis.Left:
						p++;
						break;
					case RqlParenthesis.Right:
						p--;
						if (p == 0)
						{
							return false;
						}
						break;
				}
			}
			return true;
		}

		public static ICollection<ExpressionInfo> AddSurroundingParentheses(this IEnumerable<ExpressionInfo> filters)
		{
			var arr = filters as ExpressionInfo[] ?? filters.ToArray();
			// Empty lists, single-item lists and already wrapped lists come back unchanged. The
			// new Left item takes And or Or from the first item, and And wins when both flags are
			// set.
			if (arr.Length > 1 && !arr.HasSurroundingParentheses())
			{
				var list = new List<ExpressionInfo>();
				RqlLogicalOperator op = GetAndOr(arr[0].LogicalOperator);
				list.Add(new ExpressionInfo { Parenthesis = RqlParenthesis.Left, LogicalOperator = op });
				list.AddRange(arr);
				list.Add(new ExpressionInfo { Parenthesis = RqlParenthesis.Right });
				return list;
			}
			return arr;
		}

		private static RqlLogicalOperator GetAndOr(RqlLogicalOperator op)
		{
			if (op.HasFlag(RqlLogicalOperator.And))
			{
				return RqlLogicalOperator.And;
			}
			if (op.HasFlag(RqlLogicalOperator.Or))
			{
				return RqlLogicalOperator.Or;
			}
			return RqlLogicalOperator.None;
		}

		public static string DependencyAttribute(this ExpressionInfo info)
		{
			if (!string.IsNullOrEmpty(info.Condition))
			{
				//don't check the condition yet
				return null;
			}

			return info.UniqueName;
		}
	}
}
