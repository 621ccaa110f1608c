using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using WelraTro.Toolkit;

namespace WelraTro.Toolkit.Data 
{
	/// <summary>
	/// Wraps one source table, which is never replaced, and returns new tables from it. The
	/// reshaping methods also honour SourceFilter, a DataView row filter expression.
	/// </summary>
	public class DataTransformer
	{
		private readonly DataTable m_table;

		public DataTransformer(DataTable table)
		{
			m_table = table;
		}

		public DataTransformer(DataTable table, string sourceFilter)
		{
			m_table = table;
			m_sourceFilter = sourceFilter;
		}

		public DataTransformer(string colName, object[] values)
		{
			m_table = DataUtils.ReadArray(colName, values);
		}

		private string m_sourceFilter = "";
		public string SourceFilter 
		{
			get { return m_sourceFilter; }
			set { m_sourceFilter = value; }
		}

		/// <summary>
		/// A null column falls back to object, so a missing measure still gets a usable pivot
		/// column type.
		/// </summary>
		private static Type GetDataType(DataColumn col)
		{
			return col != null ? col.DataType : typeof(object);
		}

		public DataTable Pivot(
			string[] keys, 
			string measure, 
			string colGroup, 
			string alias,
			bool fShortName)
		{
			return Pivot(keys, measure, colGroup, alias, fShortName, null);
		}

		public DataTable Pivot(
			string[] keys, 
			string measure, 
			string colGroup, 
			string alias,
			bool fShortName,
			string[] colNames)
		{
			return Pivot(keys, new string[] { measure }, colGroup, alias, 
				fShortName, colNames, false);
		}

		/// <summary>
		/// Builds one output row per distinct key combination and one column per distinct grouping
		/// value, in the order they first appear. For measure "Sales" and group value 2020, the
		/// column is "Sales 2020", or just "2020" when fShortName is set.
		/// </summary>
		public DataTable Pivot(
			string[] keys, 
			string[] measures, 
			string colGroup, 
			string alias,
			bool fShortName,
			string[] colNames,
			bool ignoreColNull)
		{
			List<DataColumn> measureCols = new List<DataColumn>();
			foreach (string m in measures)
			{
				if (!string.IsNullOrEmpty(m))
					measureCols.Add(DataUtils.GetColumn(m_table, m));
			}
			DataColumn colGroupCol = DataUtils.GetColumn(m_table, colGroup); 
			
			// Create the pivot table. 
			DataTable pivotTable = new DataTable(
				string.IsNullOrEmpty(alias) ? "Pivot" : alias);

			// Add the key columns.
			if (keys != null)
			{
				foreach (string key in keys)
				{
					pivotTable.Columns.Add(key, 
						DataUtils.GetColumn(m_table, key).DataType);
				}
			}

			// Add the column names from the colNames.
			if (colNames != null)
			{
				foreach (string col in colNames)
				{
					// Preset columns all take the type of the first measure, so at least one
					// non-empty measure is required when colNames is given.
					pivotTable.Columns.Add(col, GetDataType(measureCols[0]));
				}
			}

			// Create a data view and ensure row lookup by key column values.
			// CAUTION: Searching a view does not consider pending changes.
			string sortBy = string.Join(",", keys);
			// The sort applies to the pivot table, not the source, so Find works on the
			// key columns added above.
			DataView view = new DataView(pivotTable, "", sortBy, 
				DataViewRowState.CurrentRows);
			HashSet<DataRow> sourceRows = new HashSet<DataRow>(m_table.Select(m_sourceFilter));

			// Iterate over the rows in the input table.
			foreach (DataRow row in m_table.Rows)
			{
				if (!sourceRows.Contains(row)) continue;
				// Copy the key column values.
				ArrayList viewKeys = new ArrayList(keys.Length);
				// The key values go first in the buffer, matching the key columns at the start of
				// the pivot table, so the buffer can later be added as a new row.
				foreach (string k in keys)
					viewKeys.Add(row[k]);

				// Look up the pivot row, if the key collection is not empty.
				// If no key exists yet, each item is added into a new row.
				int pivotRowIndex = viewKeys.Count > 0 ? 
					view.Find(viewKeys.ToArray()) : (view.Count > 0 ? 0 : -1);

				// Find the grouping value.
				for (int j = 0; j < measureCols.Count; j++)
				{
					// Rows with a null grouping value add no cells, although their keys are still
					// used below.
					object colGroupName = row[colGroupCol.Ordinal];
					if (colGroupName == DBNull.Value) break;

					// A new column gets the current column count as its index, which is the
					// ordinal it takes once it is added below.
					int colIndex = pivotTable.Columns.Count;
					DataColumn dataCol = measureCols[j];
					string measure = measures[j];
					
					// Create the new column name.
					string colName = fShortName ? "" : (measure + " ");
					colName += colGroupName != null ? colGroupName.ToString() : null;

					if (pivotTable.Columns.Contains(colName))
						colIndex = DataUtils.GetColumn(pivotTable, colName).Ordinal;
					else
					{
						// Add columns dynamically for each grouping value.
						pivotTable.Columns.Add(colName, GetDataType(dataCol));
					}

					// Fill in the data cell value.
					if (dataCol != null)
					{
						// The row is not built yet, so the cell is written into the pending
						// buffer. It is padded with nulls up to the column's ordinal, and any
						// column left uncovered stays null.
						if (pivotRowIndex < 0)
						{
							// Add a new pivot row.
							while (colIndex >= viewKeys.Count)
								viewKeys.Add(null);
							viewKeys[colIndex] = row[dataCol];
						}
						else
						{
							// Add the cell to the found pivot row
							view[pivotRowIndex].Row[colIndex] = row[dataCol];
						}
					}
				}

				// Add row if the first key was not found
				if (pivotRowIndex < 0) 
					pivotTable.Rows.Add(viewKeys.ToArray());
			}
			return pivotTable;
		}

		/// <summary>
		/// With no collectors, only the distinct key combinations come out.
		/// </summary>
		public DataTable Group(string[] unique)
		{
			return Group(unique, new CollectorList(), null);
		}

		public DataTable Group(string[] unique, Collector coll)
		{
			CollectorList colls = new CollectorList { coll };
			return Group(unique, colls, null);
		}

		public DataTable Group(string[] unique, CollectorType cType, string columnName)
		{
			DataColumn column = DataUtils.GetColumn(m_table, columnName);
			Collector coll = Collector.Create(cType, column, columnName, null);
			return Group(unique, coll);
		}

		public DataTable Group(string[] unique, CollectorList colls)
		{
			return Group(unique, colls, null);
		}

		/// <summary>
		/// Without unique columns, every row goes into the collectors and one summary row comes
		/// out. Otherwise there is one row per key combination, in sort order.
		/// </summary>
		public DataTable Group(string[] unique, CollectorList colls, string alias)
		{
			// Create a data view and ensure row lookup by unique column values.
			bool fNoSort = unique == null || unique.Length == 0;
			string sortBy = fNoSort ? "" : string.Join(",", unique);
			DataView view = new DataView(m_table, m_sourceFilter, sortBy, 
				DataViewRowState.CurrentRows);

			// Create the group table.
			DataTable groupedTable = GetGroupTable(unique, colls, alias);

			// Iterate over the rows in the input table.
			int i = 0;
			// Matching rows sit next to each other in the sorted view, so moving on by the match
			// count lands on the next group.
			while (i < view.Count)
			{
				List<object> values = new List<object>();

				if (fNoSort)
				{
					// This branch reads every row of the filtered view at once.
					foreach (DataRowView row in view)
					{
						colls.AddValues(row);
					}
					i += view.Count;
				}
				else
				{
					// Copy the unique key column values.
					for (int j = 0; j < unique.Length; j++)
						values.Add(view[i][unique[j]]);

					// Find all rows with the same combination of unique columns.
					
					DataRowView[] rows = view.FindRows(values.ToArray());
					// A zero count still moves forward by one, so the loop always ends.
					if (rows.Length == 0) 
						i++;
					else
					{
						// Add the values from every row to the collectors.
						foreach (DataRowView rowView in rows)
						{
							colls.AddValues(rowView);
						}
						i += rows.Length;
					}
				}

				// Add the collection values to the row being built.
				values.AddRange(colls.Values);

				// Clear the collectors before the next grouping iteration.
				colls.ClearValues();

				// Add a new row with the aggregated values.
				groupedTable.Rows.Add(values.ToArray());
			}
			return groupedTable;
		}

		public DataTable GroupNoSort(string[] unique, Collector coll)
		{
			CollectorList colls = new CollectorList { coll };
			return GroupNoSort(unique, colls, null);
		}

		public DataTable GroupNoSort(string[] unique, CollectorList colls)
		{
			return GroupNoSort(unique, colls, null);
		}

		/// <summary>
		/// Like Group, but output rows follow the order in which keys first appear in the table,
		/// not sort order. This commits any pending changes of the source table.
		/// </summary>
		public DataTable GroupNoSort(string[] unique, CollectorList colls, 
			string alias)
		{
			// Create a data view and ensure row lookup by unique column values.
			bool fNoSort = unique == null || unique.Length == 0;
			string sortBy = fNoSort ? "" : string.Join(",", unique);

			// The view only shows Unchanged rows. Marking a handled row Modified removes it from
			// the view and makes later rows with the same key skip.
			m_table.AcceptChanges(); // Cannot do data view on a modified table.
			DataView view = new DataView(m_table, m_sourceFilter, sortBy, 
				DataViewRowState.Unchanged);
			HashSet<DataRow> visibleRows = new HashSet<DataRow>(m_table.Select(m_sourceFilter));

			// Create the group table.
			DataTable groupedTable = GetGroupTable(unique, colls, alias);

			// Iterate over the rows in the input table.
			foreach (DataRow row in m_table.Rows)
			{
				if (!visibleRows.Contains(row)) continue;
				// Collector values are added after the key values, matching the column order built
				// in GetGroupTable.
				List<object> values;

				if (fNoSort)
				{
					colls.AddValues(row);
				}
				else if (row.RowState != DataRowState.Modified)
				{
					// Copy the unique key column values.
					values = new List<object>();
					for (int j = 0; j < unique.Length; j++)
						values.Add(row[unique[j]]);

					// Find all rows with the same combination of unique columns.
					foreach (DataRowView rowView in view.FindRows(values.ToArray()))
					{
						// Add the values from every row to the collectors.
						colls.AddValues(rowView);

						// Flag the one found as being handled.
						rowView.Row.SetModified();
					}

					// Add the collection values to the row being built.
					values.AddRange(colls.Values);

					// Clear the collectors before the next grouping iteration.
					colls.ClearValues();

					// Add a new row with the aggregated values.
					groupedTable.Rows.Add(values.ToArray());
				}
			}
			if (fNoSort)
			{
				// Let's add the grouped row to the resulting table.
				groupedTable.Rows.Add(colls.Values.ToArray());
			}
			else
			{
				// Undo Modified flags.
				m_table.RejectChanges(); 
			}

			return groupedTable;
		}

		/// <summary>
		/// The columns are the unique key columns with their source types, then the collector
		/// columns. Row value arrays must follow this order.
		/// </summary>
		private DataTable GetGroupTable(string[] unique, 
			CollectorList colls, string alias)
		{
			// Create a new table for the grouping result.
			DataTable groupedTable = new DataTable(
				string.IsNullOrEmpty(alias) ? "Grouped" : alias);

			// Add the unique columns.
			if (unique != null)
			{
				foreach (string k in unique)
				{
					groupedTable.Columns.Add(k, 
						DataUtils.GetColumn(m_table, k).DataType);
				}
			}

			// Add the column collectors.
			groupedTable.Columns.AddRange(colls.Columns);

			return groupedTable;
		}

		/// <summary>
		/// Expands each row into one row per element of the IList stored in iterationColumn, added
		/// as "Iterator". Rows whose cell is not an IList produce nothing.
		/// </summary>
		public DataTable Iterate(string iterationColumn, string alias)
		{
			DataTable itrTable = new DataTable(
				string.IsNullOrEmpty(alias) ? "Iteration" : alias);
			foreach (DataColumn col in m_table.Columns)
			{
				if (col.ColumnName != iterationColumn)
				{
					itrTable.Columns.Add(new DataColumn(col.ColumnName, col.DataType));
				}
			}
			itrTable.Columns.Add(new DataColumn("Iterator", typeof(object)));

			// One buffer serves all rows. Rows.Add copies the values, so reusing it is fine. The
			// last slot holds the iterator value.
			object[] words = new object[itrTable.Columns.Count];

			foreach (DataRow line in m_table.Rows)
			{
				for (int i = 0; i < words.Length - 1; i++)
				{
					words[i] = line[itrTable.Columns[i].ColumnName];
				}

				IList sentence = line[iterationColumn] as IList;
				if (sentence != null)
				{
					foreach (object word in sentence)
					{
						words[words.Length - 1] = word;
						itrTable.Rows.Add(words);
					}
				}
			}

			return itrTable;
		}

		/// <summary>
		/// With no column names, the result has every column of both tables. Otherwise it starts
		/// from the named columns that exist in the source table, and Merge then fills in rows by
		/// column name.
		/// </summary>
		public DataTable Union(DataTable table, string alias, params string[] columns)
		{
			DataTable unionTable; 

			string tableName = string.IsNullOrEmpty(alias) ? "Union" : alias;
			if (columns.Length == 0)
			{
				// Create a merged column set.
				unionTable = MergeColumns(tableName, table);
			}
			else
			{ 
				// Create column set from given columns only.
				unionTable = new DataTable(tableName);
				foreach (string colName in columns)
				{
					if (m_table.Columns.Contains(colName))
					{
						DataColumn col = DataUtils.GetColumn(m_table, colName);
						unionTable.Columns.Add(col.ColumnName, col.DataType);
					}
				}
			}
			unionTable.Merge(m_table);
			unionTable.Merge(table);

			return unionTable;
		}

		/// <summary>
		/// When a column name exists in both tables, the source table's data type wins.
		/// </summary>
		private DataTable MergeColumns(string alias, DataTable dt)
		{
			DataTable unionTable = new DataTable(alias);

			foreach (DataColumn col in m_table.Columns)
			{
				unionTable.Columns.Add(col.ColumnName, col.DataType);
			}

			foreach (DataColumn col in dt.Columns)
			{
				if (unionTable.Columns.Contains(col.ColumnName))
					continue;

				unionTable.Columns.Add(col.ColumnName, col.DataType);
			}

			return unionTable;
		}

		/// <summary>
		/// Returns the distinct key tuples from both tables, with duplicates kept once, in the
		/// order they are first met. An empty key list gives an empty table with no columns.
		/// </summary>
		public DataTable Unique(DataTable dtMore, params string[] keys)
		{
			DataTable unique = DataUtils.CreateTable("Unique", keys, typeof(object));
			if (keys.Length == 0)
				return unique;

			// Fetch the unique tokens from the base table.
			IEnumerable<IEnumerable<object>> tok1 = 
				// Fetch the subject columns.
				from DataRow row1 in m_table.Rows 
				// Create one key from one or more columns.
				select DataUtils.Permutate(row1, keys);
			
			// Fetch the unique tokens from the added table.
			IEnumerable<IEnumerable<object>> tok2 = 
				from DataRow row2 in dtMore.Rows
				select DataUtils.Permutate(row2, keys);

			// Merge both unique token sequences and save the results to a table.		
			foreach (IEnumerable<object> d in tok1.Union(tok2, new CompareEnumerable()))
			{
				unique.Rows.Add(d.ToArray());
			}
			return unique;
		}

		class CompareEnumerable : IEqualityComparer<IEnumerable<object>>
		{
			public bool Equals(IEnumerable<object> x, IEnumerable<object> y)
			{
				return x.SequenceEqual(y);
			}

			/// <summary>
			/// This hash must agree with SequenceEqual, so equal tuples land in the same bucket.
			/// </summary>
			public int GetHashCode(IEnumerable<object> obj)
			{
				return Hash.GetCode(obj, false);
			}
		}

		public static IEnumerable<object> UniqueLinq(DataTable baseTable, 
			DataTable moreTable, params string[] keys)
		{
			// Fetch the unique tokens from the base table.
			IEnumerable<IEnumerable<object>> tok1 = 
				// Fetch the subject columns.
				from DataRow row1 in baseTable.Rows 
				// Create a key from one or more columns.
				select DataUtils.Permutate(row1, keys);
			
			// Fetch the unique tokens from the added table.
			IEnumerable<IEnumerable<object>> tok2 = 
				from DataRow row2 in moreTable.Rows
				select DataUtils.Permutate(row2, keys);

			// Merge both unique token sequences and save the results to a table.		
			return tok1.Union(tok2, new CompareEnumerable());
		}
		
		/// <summary>
		/// Turns ["Id"] into ["Id=Id"]. When a table is given, keys that are not in it are dropped.
		/// </summary>
		public static string[] KeysToRelations(string[] keyNames, DataTable table)
		{
			return keyNames.Where(key => table == null || table.Columns.Contains(key))
				.Select(key => key + "=" + key)
				.ToArray();
		}

		public DataTable Join(DataTable table, JoinType joinType, string alias)
		{
			return Join(table, joinType, alias, null, "", "", false);
		}

		public DataTable Join(DataTable table, JoinType joinType, string alias, 
			string[] keyNames)
		{
			string tempPrefix = "#tmp#join.";
			return Join(table, joinType, alias, KeysToRelations(keyNames, table), 
				"", tempPrefix, true);
		}

		/// <summary>
		/// Each relation is "leftColumn=rightColumn". With no relations, the first right column is
		/// used as the lookup column, and each left row is paired with every right row the finder
		/// returns. Left and right column names must be unique once the prefixes are added.
		/// </summary>
		public DataTable Join(DataTable table, JoinType joinType, string alias, 
			string[] relations, string leftPrefix, string rightPrefix,
			bool singleKey)
		{
			DataTable joinTable = new DataTable(
				string.IsNullOrEmpty(alias) ? "Join" : alias);

			// Add Left Columns
			if (string.IsNullOrEmpty(leftPrefix)) leftPrefix = "";
			foreach(DataColumn col in m_table.Columns)
			{
				joinTable.Columns.Add(leftPrefix + col.ColumnName, col.DataType);
			}

			// Add Right Columns
			if (string.IsNullOrEmpty(rightPrefix)) rightPrefix = "";
			foreach(DataColumn col in table.Columns)
			{
				joinTable.Columns.Add(rightPrefix + col.ColumnName, col.DataType);
			}

			int numOfRelations = relations == null ? 0 : relations.Length;
			List<string> leftNames = new List<string>(numOfRelations);
			List<string> rightNames = new List<string>(numOfRelations);

			bool isLeftOuter = (joinType == JoinType.LeftOuter 
				|| joinType == JoinType.FullOuter);
			bool isRightOuter = (joinType == JoinType.RightOuter 
				|| joinType == JoinType.FullOuter);
			
			if (relations == null) 
			{
				// The left name list stays empty here, which selects the branch below that pairs
				// rows without matching on a key.
				rightNames.Add(table.Columns[0].ColumnName);
			}
			else
				foreach (string relation in relations)
				{
					if (string.IsNullOrEmpty(relation)) continue;

					string[] relName = relation.Split('=');
					leftNames.Add(relName[0]);
					rightNames.Add(relName[1]);
				}

			// Find the right table rows according to the given relations.
			// A left name can be empty, in which case the first matching row 
			// from the right table will be used.
			RowFinder rightView = new RowFinder(table, rightNames, m_sourceFilter);

			// Iterate over the columns that will be fetched from the left table.
			TableIterator leftIt = new TableIterator(m_table, leftNames.ToArray());
			int leftEnd = m_table.Columns.Count;
			// A left key containing null matches nothing, so the row appears only in outer joins.
			foreach (object[] leftVals in leftIt) 
			{
				DataRow[] rows = null;
				
				if (leftNames.Count == 0)
					rows = rightView.FindRows().ToArray();
				else if (!leftVals.Contains(null))
					rows = rightView.FindRows(leftVals).ToArray();

				// There may be rows in the right hand side that have not been 
				// matched with the left. 
				object[] joinVals = new object[joinTable.Columns.Count];
				// The left part is copied once per left row. The right part is overwritten for
				// each matching right row, so each added row has the correct pair.
				leftIt.CurrentItems.CopyTo(joinVals, 0);

				if (isLeftOuter && ArrayUtils.IsNullOrEmpty(rows))
				{
					// No rows from the right table were fetched and we use a LEFT 
					// OUTER JOIN. This means that a NULL row should be constructed 
					// for the right hand side. Just add the left vals for the left 
					// part and leave the right side empty.
					joinTable.Rows.Add(joinVals);
				}
				else if (rows != null)
				{
					// Iterate over the rows found from the right side for this 
					// specific key combination.
					foreach (DataRow rightRow in rows)
					{
						// Add the left vals for the left part.
						// Add the Right row values into the left vals. 
						rightRow.ItemArray.CopyTo(joinVals, leftEnd);

						// Add the key values to the new row.
						joinTable.Rows.Add(joinVals);
					}
				}
			}

			if (isRightOuter)
			{
				// Find all unmatched rows on the right hand side and add them
				// along with a corresponding row assigned for the left table 
				// as NULL values.
				leftIt = new TableIterator(table, rightNames.ToArray());
				// Right rows with no matching left key are added with an empty left part. Only the
				// right slots of the shared buffer are ever written.
				RowFinder leftView = new RowFinder(m_table, leftNames, m_sourceFilter);
				object[] joinVals = new object[joinTable.Columns.Count];

				// Iterate over the unmatched values from the right hand side.
				var unmatched = from i in leftIt where !leftView.HasRow(i) select i;
				foreach (object[] rightVals in unmatched)
				{
					leftIt.CurrentItems.CopyTo(joinVals, leftEnd);
					joinTable.Rows.Add(joinVals);
				}
			}

			if (singleKey)
			{
				// Only the ids come from the right. The rest of the columns that 
				// come from the left should be correctly filled in.
				for (int j = 0; j < rightNames.Count; j++)
				{
					// Ordinals are read again for each relation, because removing a column shifts
					// the ordinals of the columns after it.
					int i = DataUtils.GetColumn(joinTable, leftPrefix + leftNames[j]).Ordinal;
					int k = DataUtils.GetColumn(joinTable, rightPrefix + rightNames[j]).Ordinal;
					foreach (DataRow row in joinTable.Rows)
					{
						object right = row[k];
						if (right != null && right != DBNull.Value) 
						{
							// The right key fills the left key cell, so right-outer rows still
							// carry their key in the left column.
							row[i] = right;
						}
					}
					joinTable.Columns.RemoveAt(k);
					// The left key column gets back its plain name, so keys stay under their
					// original names.
					if (leftPrefix != "")
						joinTable.Columns[leftPrefix + leftNames[j]].ColumnName = 
							leftNames[j];
				}
			}
			return joinTable;
		}

		/// <summary>
		/// Joins in the given table and renames the fetched columns to their aliases. Name clashes
		/// with left columns are avoided by the temporary prefix.
		/// </summary>
		public DataTable Extend(DataTable table, JoinType joinType, string alias, 
			string[] relations, IAliasedObject[] columns)
		{
			// Extenders are fetched using a join. The fetched columns
			// have a temporary prefix during the join that is removed afterwards.
			string prefix = "_tmp_Ext.";
			// Every column from this ordinal onward comes from the right table.
			int end = m_table.Columns.Count;
			DataTable ext = Join(table, joinType, alias, relations, "", prefix, true);

			// Rename the columns to use alias names.
			if (columns != null)
			foreach (IAliasedObject col in columns)
			{
				if (ext.Columns.Contains(prefix + col.Name))
				{
					int i = DataUtils.GetColumn(ext, prefix + col.Name).Ordinal;
					ext.Columns[i].ColumnName = 
						(string.IsNullOrEmpty(col.Alias) ? col.Name : col.Alias);
				}
			}

			// Strip the prefix from un-aliased column names.
			for (int j = ext.Columns.Count - 1; j >= end; j--)
			{
				string colName = ext.Columns[j].ColumnName;
				if (colName.StartsWith(prefix))
				{
					ext.Columns[j].ColumnName = colName.Remove(0, prefix.Length);
				}
			}

			// Return the new table with extended columns.
			return ext;
		}

		public DataTable Filter(string expression, string alias)
		{
			// A data view filters out all unwanted rows. Then ToTable copies the 
			// result into a new table in the order of the original rows. Column 
			// order is preserved.
			DataView view = new DataView(m_table, expression, "", 
				DataViewRowState.CurrentRows);
			return view.ToTable(string.IsNullOrEmpty(alias) ? "Filter" : alias);
		}

		public object[] Permutation(string[] columns)
		{
			return Permutation(columns, -1);
		}
		
		/// <summary>
		/// A maxRows of -1 or less never equals the count, so all rows are returned. The capacity
		/// is kept at zero or more.
		/// </summary>
		public object[] Permutation(string[] columns, int maxRows)
		{
			ArrayList tokens = new ArrayList(
				Math.Max(0, Math.Min(maxRows, m_table.Rows.Count))); 

			// Create a token iterator from the given DataTable and columns.
			if (columns == null || columns.Length == 0)
				columns = new string[] { m_table.Columns[0].ColumnName };
			
			foreach (
				object[] token in new TableIterator(m_table, columns))
			{
				// Any negative maxRows can never equal the row count, so the limit is off.
				if (tokens.Count == maxRows) break;
				tokens.Add(token);
			}

			return tokens.ToArray();
		}

		// Return a new table with the selected columns only.
		public DataTable ColumnFilter(string[] columns)
		{
			// Select a simple unique token based on one or more columns.
			if (columns == null || columns.Length == 0)
				columns = new string[] { m_table.Columns[0].ColumnName };
			
			DataTable newTable = new DataTable(m_table.TableName);
			foreach (string col in columns)
			{
				DataColumn colDef = DataUtils.GetColumn(m_table,col);
				newTable.Columns.Add(col, colDef.DataType).MaxLength 
					= colDef.MaxLength;
			}

			// Create a token iterator from the given DataTable and columns.
			foreach (
				object[] token in new TableIterator(m_table, columns))
			{
				newTable.Rows.Add(token);
			}

			return newTable;
		}

		/// <summary>
		/// Each pair takes its name from the second column and its value from the first. A
		/// single-column table uses that column for both. A null name becomes "*empty*".
		/// </summary>
		public NameValueItem[] NamedValues
		{
			get 
			{
				DataColumnCollection cols = m_table.Columns;
				string a, b; 
				if (cols.Count > 1)
				{
					a = cols[0].ColumnName;
					b = cols[1].ColumnName;
				}
				else
				{
					a = b = cols[0].ColumnName;
				}

				return new TableIterator(m_table, new string[] { a, b }).Select(
					delegate(object[] vals)
						{ 
							return new NameValueItem(
								vals[1] == null? "*empty*" : vals[1].ToString(),
								vals[0]);
						}).ToArray();
			}
		}

		/// <summary>
		/// The table must have at least three columns, in the order level, name, id. The id must be
		/// a string and the level must convert to int.
		/// </summary>
		public NameValueItem[] LevelValues
		{
			get
			{
				DataColumnCollection cols = m_table.Columns;
				string level = cols[0].ColumnName;
				string name = cols[1].ColumnName;
				string id = cols[2].ColumnName;

				NameValueItem[] values = 
					new TableIterator(m_table, new string[] { level, name, id }).Select(
					delegate(object[] vals)
					{ 
						return new NameValueLevelItem(
							(string)vals[2], vals[1], Convert.ToInt32(vals[0]));
					}).ToArray();

				return values;
			}
		} 

		// Return an array of all the values of the filtered DataTable.
		public object[] ToArray()
		{
			return ToArray(0);
		}

		// Return an array of all the values of the filtered DataTable.
		public object[] ToArray(int colOffset)
		{
			return ToArray(colOffset, -1, -1);
		}

		// Return an array of all the values of the filtered DataTable.
		public object[] ToArray(int colOffset, int maxCols, int maxRows)
		{
			DataRowCollection dataRows = m_table.Rows;
			ArrayList array = new ArrayList(System.Math.Max(0, 
				Math.Min(maxRows, dataRows.Count)));
			foreach (DataRow row in dataRows)
			{
				if (array.Count == maxRows)
					break;
				
				// Copy current row values into the item array.
				List<object> rowArray = new List<object>();
				int colIndex = 0;
				foreach (object o in row.ItemArray)
				{
					// colIndex starts at 1 for the first column, so columns with a zero-based
					// index below colOffset are skipped.
					if (++colIndex < (colOffset + 1) )
						continue;
					if (rowArray.Count == maxCols)
						break;

					// Translate nulls into C#
					if (o == System.DBNull.Value)
						rowArray.Add(null);
					else
						rowArray.Add(o);
				}

				// Add the exported row value array into the return array.
				array.Add((object[])rowArray.ToArray());
			}
			return (object[])array.ToArray();
		}

		// Return a String array of the DataTable column values. 
		public ArrayList Column(string columnName)
		{
			ArrayList list = new ArrayList();
			if (string.IsNullOrEmpty(columnName) && m_table.Columns.Count > 0)
				columnName = m_table.Columns[0].ColumnName;

			foreach (DataRow row in m_table.Rows)
			{
				list.Add(row[columnName]);
			}
			return list;
		}

		/// <summary>
		/// Each replacement is "old=new". For "_= " on "A_B", the result is "A B". Entries without
		/// "=" are ignored, and only the text around the first "=" is used.
		/// </summary>
		private static string GenerateName(string name, string[] replaces)
		{
			if (replaces == null || replaces.Length == 0)
				return name;

			foreach (string r in replaces)
			{
				if (!string.IsNullOrEmpty(r) && r.Contains("="))
				{
					string[] parts = r.Split('=');
					name = name.Replace(parts[0], parts[1]);
				}
			}
			return name;
		}

		public DataTable ColumnNames(bool byRow, string[] replaces)
		{
			DataTable table = new DataTable();
			if (byRow)
			{
				table.Columns.Add("Name", typeof(string));
				foreach (DataColumn col in m_table.Columns)
					table.Rows.Add(new object[] 
					{ GenerateName(col.ColumnName, replaces) });
			}
			else
			{
				DataColumnCollection cols = m_table.Columns;
				List<object> newRow = new List<object>(cols.Count);
				foreach (object col in cols)
				{
					string name = GenerateName(((DataColumn)col).ColumnName, replaces);
					table.Columns.Add(name, typeof(string));
					newRow.Add(name);
				}
				table.Rows.Add(newRow.ToArray());
			}
			return table;
		}

		/// <summary>
		/// Builds a flat outline with one row for each change of value at a level. For rows (A,x),
		/// (A,y), (B,x), the output is 0 A, 1 x, 1 y, 0 B, 1 x. The view should be sorted so equal
		/// prefixes sit together.
		/// </summary>
		public DataTable Hierarchy(string[] displayColumns, string[] idColumns,
			bool keepSorting)
		{
			DataTable table = new DataTable();
			string sortBy = keepSorting ? "" : string.Join(",", displayColumns);
			DataView view = new DataView(m_table, m_sourceFilter, sortBy, 
				DataViewRowState.CurrentRows);

			// Create three columns: Level, Id, Value
			table.Columns.Add("Level", typeof(int));
			bool hasIds = !ArrayUtils.IsNullOrEmpty(idColumns);
			if (hasIds) table.Columns.Add("Id", typeof(object));
			table.Columns.Add("Value");
			
			// Initialise the cached table values
			object[] values = new object[displayColumns.Length];

			// Convert the display column names into column indices.
			int[] ords = new int[displayColumns.Length];
			for (int i = 0; i < displayColumns.Length; i++)
			{
				DataColumn col = DataUtils.GetColumn(m_table, displayColumns[i]);
				ords[i] = col.Ordinal;
			}

			// Iterate over all rows of the filtered, possibly sorted view.
			foreach (DataRowView row in view)
			{
				for (int k = 0; k < displayColumns.Length; k++)
				{
					object item = row[ords[k]];
					// This calls Equals on the cell, and DBNull counts as an object here, so it is
					// not null.
					if (!item.Equals(values[k]))
					{
						object[] rowValues;

						if (hasIds)
						{
							object idValues = null;
							// Ids are attached only at the deepest level. The rows above it get
							// null.
							if (k == displayColumns.Length - 1)
							{
								// Get the id values from the current row.
								idValues = DataUtils.Permutate(row.Row, idColumns).ToArray();
							}
							rowValues = new object[] { k, idValues, item };
						}
						else
						{
							rowValues = new object[] { k, item };
						}
						
						// A new value was found, so add a row.
						table.Rows.Add(rowValues);

						// Mark all the inner values as new for the next round.
						if (k < displayColumns.Length - 1)
							values[k + 1] = null;

						// Mark the current value as handled and cached.
						values[k] = item;
					}
				}
			}
			return table;
		}

		public DataTable Tree(string[] columns, string parent, string child)
		{
			// Builds a tree from a flat table.
			// Choose one column to be displayed as a node (string value).
			// Choose parent and child columns that form a recursion relation (id based).
			TreeBuilder treeBuilder = new TreeBuilder(m_table, child, parent, columns);

			// Get all child ids as a string table.
			ArrayList children = Column(child);

			// Get a column reference to the parent column.
			DataColumn parentCol = DataUtils.GetColumn(m_table, parent);

			// Start adding from the root level.
			foreach (DataRow row in m_table.Rows)
				if (!children.Contains(row[parentCol]))
					treeBuilder.AddNode(0, row);

			return treeBuilder.Tree;
		}

		/// <summary>
		/// Expects a level table whose first column holds an int level and which has three columns.
		/// It adds a root row at level 0 and pushes every existing row down one level.
		/// </summary>
		public DataTable AddParent(string root)
		{
			DataTable newtable = new DataTable();
			foreach (DataColumn col in m_table.Columns)
			{
				newtable.Columns.Add(col.ColumnName, col.DataType);
			}

			newtable.Rows.Add(new object[]{0, DBNull.Value, root});

			foreach (object item in m_table.Rows)
			{
				List<object> items = 
					new List<object>(((DataRow)item).ItemArray); items[0] = 1 + (int) items[0];
				newtable.Rows.Add(items.ToArray());
			}

			return newtable;
		}

		/// <summary>
		/// Inserts an "IsLeaf" column after the first column. After each node that has no deeper
		/// row after it, it adds the matching rows from leaves at the next level. The relation
		/// column of leaves is left out.
		/// </summary>
		public DataTable AddLeaves(DataTable leaves, string filter, 
			string leftPrefix, string rightPrefix)
		{
			DataTable tree = new DataTable();
			// filter is a "="-split relation of both tables.
			string[] relation = filter.Split('=');

			if (leftPrefix == null) leftPrefix = "";
			if (rightPrefix == null) rightPrefix = "";

			// Get columns in question.
			DataColumn idCol = DataUtils.GetColumn(m_table, relation[0]);
			DataColumn relCol = DataUtils.GetColumn(leaves,relation[1]);

			// Add Left Columns
			foreach (DataColumn col in m_table.Columns)
			{
				tree.Columns.Add(leftPrefix + col.ColumnName, col.DataType);
				if (tree.Columns.Count == 1) 
					tree.Columns.Add(leftPrefix + "IsLeaf");
			}

			// Add Right Columns
			foreach (DataColumn col in leaves.Columns)
			{
				if (!object.ReferenceEquals(col, relCol))
					tree.Columns.Add(rightPrefix + col.ColumnName, col.DataType);
			}

			// Add left values
			object[] values = new object[m_table.Columns.Count + 1];
			// This is the template for the left part of a leaf row: the level goes in slot 0,
			// IsLeaf is true, and the node columns stay empty.
			values[1] = true;

			DataView view = new DataView(leaves, "", relation[1], 
				DataViewRowState.CurrentRows);

			for (int i = 0; i < m_table.Rows.Count; i++)
			{
				DataRow row = m_table.Rows[i];
				List<object> items = new List<object>(row.ItemArray); 
				// Node rows get DBNull for IsLeaf, matching the column inserted at index 1.
				items.Insert(1, DBNull.Value);
				tree.Rows.Add(items.ToArray());

				// Create a node area. The area ends before the next node,
				// or it is the last one in the last level.
				int lvl = (int)row[0];
				// The first column must hold an int level. A node counts as the end of its area
				// when the next row is at the same level or higher.
				if (i == m_table.Rows.Count - 1 || lvl >= (int)m_table.Rows[i + 1][0])
				{
					// Add the leaf nodes of the last level.
					foreach (DataRowView leaf in view.FindRows(row[idCol]))
					{
						items = new List<object>(leaf.Row.ItemArray); 
						// The relation column is removed so the leaf values line up with the
						// right-hand columns added above.
						items.RemoveAt(relCol.Ordinal);
						items.InsertRange(0, values);
						items[0] = lvl + 1;
						tree.Rows.Add(items.ToArray());
					}
				}
			}
			return tree;
		}
	}
}
