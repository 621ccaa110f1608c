using System;
using System.Collections.Generic;
using System.Data;

namespace WelraTro.ReportDesigner.Shared.Mappers
{
    internal static class DataExtensions
    {
        /// <summary> Maps certain datatypes to other to support scenarios where the datasummary changes type of data e.g. for excel report sources  </summary>
        /// <param name="dataType"></param>
        /// <returns></returns>
        internal static Type MapDataType(this Type dataType)
        {
            //the drilldown response from the server is a bit strange and uses an 'array of byte' as datatype for a large text field
            //this logic will change the type to a string on the location where we create our datatable
            return dataType == typeof(byte[]) ? typeof(string) : dataType;
        }

        /// <summary>
        /// Columns must be added before rows, because each object array is matched to the columns
        /// by position.
        /// </summary>
        internal static void Fill(this DataTable table,
            IEnumerable<DataColumn> columns,
            IEnumerable<object[]> rows)
        {
            // Temporarily disable change notification and indexing
#pragma warning disable CC0001
            table.BeginLoadData();
#pragma warning restore CC0001
            AddColumns(table, columns);
            // Each row array must line up with the column order and types, or Rows.Add throws.
            AddRows(table, rows);
            // Enable change notification and indexing
            table.EndLoadData();
        }
        internal static void AddColumns(this DataTable table,
            IEnumerable<DataColumn> columns)
        {
            foreach (var column in columns)
                table.Columns.Add(column);
        }
        internal static void AddRows(this DataTable table,
            IEnumerable<object[]> rows)
        {
            // A row longer than the column count throws; a shorter one leaves the trailing columns
            // at their defaults.
            foreach (var row in rows)
                table.Rows.Add(row);
        }

    }
}
