/*
 * Lets a DataTable be walked with foreach as arrays of values in a chosen column order, through
 * RowEnumerator over the table's rows. The iterator holds a single enumerator that every
 * GetEnumerator call returns, so a second walk needs a Reset first, and CurrentRow reflects the
 * position of that shared walk.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WelraTro.Toolkit;

namespace WelraTro.Toolkit.Data {
	public class RowEnumerator : IEnumerator<Object[]> {
		readonly IEnumerator m_enumerator;
		readonly string[] m_columnNames;

		public RowEnumerator(DataTable table, string[] columnNames) {
			m_enumerator = table.Rows.GetEnumerator();
			m_columnNames = columnNames;
		}

		Object[] IEnumerator<Object[]>.Current {
			// The typed Current reorders the row's values by the given column names on each
			// access, while the untyped Current returns the DataRow itself.
			get { return DataUtils.Permutate(m_enumerator.Current as DataRow, m_columnNames).ToArray(); }
		}

		void IDisposable.Dispose() { }

		object IEnumerator.Current {
			get { return m_enumerator.Current; }
		}

		bool IEnumerator.MoveNext() {
			return m_enumerator.MoveNext();
		}

		void IEnumerator.Reset() {
			m_enumerator.Reset();
		}
	}

	public class TableIterator : IEnumerable<Object[]> {
		readonly IEnumerator<Object[]> m_enumerator;

		public TableIterator(DataTable table, string[] columnNames) {
			m_enumerator = new RowEnumerator(table, columnNames);
		}

		public Object[] CurrentItems {
			get { return CurrentRow.ItemArray; }
		}

		public DataRow CurrentRow {
			get { return (DataRow)((IEnumerator)m_enumerator).Current; }
		}

		public IEnumerator<Object[]> GetEnumerator() {
			return m_enumerator;
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return m_enumerator;
		}
	}
}
