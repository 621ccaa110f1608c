/*
 * Plain list of TableColumn objects with no added behaviour.
 */
using System.Collections.Generic;
using WelraTro.Toolkit;

namespace WelraTro.Toolkit.Data
{
	public class TableColumnCollection : List<TableColumn>
	{
		public TableColumnCollection()
		{
		}
	}
}
