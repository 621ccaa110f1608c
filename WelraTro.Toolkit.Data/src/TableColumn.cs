/*
 * Table column description created empty, from a name, or by copying an existing DataColumnInfo's
 * members.
 */
using WelraTro.Toolkit;

namespace WelraTro.Toolkit.Data
{
    public class TableColumn : DataColumnInfo
    {
		public TableColumn()
		{
        }
		public TableColumn(string columnName)
		{
			this.Name = columnName;
        }
		public TableColumn(DataColumnInfo info)
		{
			TypeUtils.CopyMembers(info, this);
        }
    }
}
