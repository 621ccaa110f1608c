/*
 * Builds a UNION of select queries, storing each query with its own DistinctModifier.
 */
using System.Collections;

namespace WelraTro.Toolkit.Data
{
	class SqlUnionItem
	{
		public SelectQuery Query;
		public DistinctModifier RepeatingAction;

		public SqlUnionItem(SelectQuery query, DistinctModifier repeatingAction)
		{
			Query = query;
			RepeatingAction = repeatingAction;
		}
	}

	public class SqlUnion : SelectStatement
	{

		ArrayList items = new ArrayList(5);

		public SqlUnion()
		{
		}

		public void Add(SelectQuery query)
		{
			Add(query, DistinctModifier.Distinct);
		}

		public void Add(SelectQuery query, DistinctModifier repeatingAction)
		{
			// Items keep insertion order.
			items.Add(new SqlUnionItem(query, repeatingAction));
		}

		internal IList Items
		{
			// Internal code gets the live list itself, so it sees every later Add.
			get{ return items; }
		}

	}
}
