/*
 * Flattens a parent and child hierarchy stored in one DataTable into a new table in depth-first
 * order, each row carrying its depth in Level, its id in Value and copies of the chosen columns.
 */
using System.Collections.Generic;
using System.Data;
using WelraTro.Toolkit;

namespace WelraTro.Toolkit.Data {
	/// <summary>
	/// Построитель дерева
	/// </summary>
	public class TreeBuilder {
		private readonly DataTable m_baseTable, m_table = new DataTable();
		private readonly DataColumn m_idCol, m_parentCol;

		public TreeBuilder(DataTable baseTable, string idColumn, string parentCol, IEnumerable<string> columns) {
			m_baseTable = baseTable;
			m_idCol = baseTable.Columns[idColumn];
			m_parentCol = baseTable.Columns[parentCol];
			m_table.Columns.Add("Level", typeof(int));
			// Value takes the parent column's type because ids are matched against parent values.
			m_table.Columns.Add("Value", m_parentCol.DataType);
			foreach(string column in columns) m_table.Columns.Add(column, baseTable.Columns[column].DataType);
		}

		/// <summary>
		/// Callers pass a root row, e.g. AddNode(0, root) writes the root at Level 0 and its
		/// children at Level 1.
		/// </summary>
		public void AddNode(int level, DataRow row) {
			object id = row[m_idCol];
			DataRow dr = m_table.NewRow();
			dr[0] = level;
			dr[1] = id;
			for(int i = 2; i < m_table.Columns.Count; i++) dr[i] = row[m_table.Columns[i].ColumnName];
			m_table.Rows.Add(dr);
			// A view sorted on the parent column is built for each node; FindRows returns the rows
			// whose parent equals this id, and each is added recursively one level deeper.
			DataView view = new DataView(m_baseTable, "", m_parentCol.ColumnName, DataViewRowState.CurrentRows);
			DataRowView[] result = view.FindRows(id);
			foreach(DataRowView v in result) AddNode(level+1, v.Row);
		}

		public DataTable Tree {
			get { return m_table; }
		}
	}
}
