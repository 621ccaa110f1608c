/*
 * Converts a drill-down result into a DataTable. Each result column becomes a DataColumn named by
 * its position, with byte-array types turned into string and its extended properties copied, and
 * the rows are then loaded through the Fill extension.
 */
using System.Linq;
using System.Data;
using WelraTro.ReportDesigner.Shared.ViewModels.Api;

namespace WelraTro.ReportDesigner.Shared.Mappers
{
    public static class DrillDownDataResultToDataTable
    {
        public static DataTable Map(DrillDownDataResult drillDownResult)
        {
            DataTable drillDownTable = new DataTable();
            // A null result gives an empty table with no columns instead of an exception.
            if (drillDownResult == null) return drillDownTable;

            drillDownTable.Fill(
                drillDownResult.Columns.Select(CreateDataColumn),
                drillDownResult.Rows);
            return drillDownTable;
        }

        /// <summary>
        /// The index i comes from the Select overload, so the first column is named "Col0" and the
        /// server's name only becomes the Caption.
        /// </summary>
        private static DataColumn CreateDataColumn(DrillDownColumn drillDownColumn, int i)
        {
            var dataColumn = new DataColumn
            {
                Caption = drillDownColumn.Name,
                ColumnName = "Col" + i,
#pragma warning disable CC0001
                DataType = drillDownColumn.DataType.MapDataType()
#pragma warning restore CC0001
            };
            foreach (var key in drillDownColumn.ExtendedProperties.Keys)
                dataColumn.ExtendedProperties.Add(key, drillDownColumn.ExtendedProperties[key]);
            return dataColumn;
        }
    }
}
