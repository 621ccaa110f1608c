/*
 * Builds parenthesized condition blocks inside a condition list. A block is an opener item that
 * carries the logical operator and has no compare operator, a left-parenthesis item, the
 * conditions and a right-parenthesis item. AddBlock joins the groups with OR: the first group is
 * joined with And and each later one with Or, and the groups are wrapped in an outer block only
 * when there is more than one.
 */
using System.Collections.Generic;
using System.Linq;

namespace WelraTro.Reporting.Rql
{
	public static class RqlConditionExtensions
	{
		public static void AddBlock(this RqlConditionList list, IEnumerable<RqlCondition>[] conditions)
		{
			var op = RqlLogicalOperator.And;
			// A single group is added without the outer parentheses.
			if (conditions.Length == 1)
			{
				list.AddRange(GetBlock(conditions[0], op));
			}
			else
			{
				list.AddRange(StartBlock(op));
				foreach (var condition in conditions)
				{
					list.AddRange(GetBlock(condition, op));
					op = RqlLogicalOperator.Or;
				}
				list.AddRange(EndBlock());
			}
		}

		public static IEnumerable<RqlCondition> GetBlock(IEnumerable<RqlCondition> conditions, RqlLogicalOperator op)
		{
			var l = conditions as RqlCondition[] ?? conditions.ToArray();
			if (l.Length == 1)
			{ // single case special setup phrase block setup not required
				// The single condition is cloned so the caller's object keeps its operator; no
				// parentheses are added around it.
				var c = l[0].Clone();
				c.SetOperator(op);
				return new[] { c };
			}
			var list = StartBlock(op).ToList();
			// Conditions in a block with more than one item keep their own operators; Validate
			// adds And later where a connective is missing.
			list.AddRange(l);
			list.AddRange(EndBlock());
			return list;
		}

		private static void SetOperator(this IRqlCondition condition, RqlLogicalOperator op)
		{
			// Keeps only the Not flag and then adds op, so Or|Not with op And becomes And|Not.
			condition.LogicalOperator &= RqlLogicalOperator.Not;
			condition.LogicalOperator |= op;
		}

		private static IEnumerable<RqlCondition> StartBlock(RqlLogicalOperator op)
		{ // Open a block
			yield return new RqlCondition { LogicalOperator = op, Operator = RqlOperator.None };
			yield return new RqlCondition(RqlParenthesis.Left);
		}

		private static IEnumerable<RqlCondition> EndBlock()
		{ // Close a block
			yield return new RqlCondition(RqlParenthesis.Right);
		}
	}
}
