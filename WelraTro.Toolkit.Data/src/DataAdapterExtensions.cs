using System;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace WelraTro.Toolkit.Data {
    /// <summary>
    /// static class providing helper methods for working with System.Data.IDbDataAdapter
    /// </summary>
    public static class DataAdapterExtensions {

        #region DataRow extensions

        /// <summary>
        /// Fills a LiteDataTable from the adapter's select command.
        /// 				
        /// If the command returns more than one result set only the first one will be included.
        /// 	
        /// </summary>
        /// <param name="adapter"></param>
        /// <param name="table"></param>
        public static void Fill(this IDbDataAdapter adapter, LiteDataTable table) {
            if (adapter == null) {
                throw new ArgumentNullException("adapter");
            }
            var command = adapter.SelectCommand;
            if (command == null) {
                // Without a select command the table is left unchanged.
                return;
            }
            // SingleResult reads only the first result set; SequentialAccess requires reader.Fill
            // to read each row's columns in order.
            using (var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess)) {
                reader.Fill(table);
            }
        }
        #endregion
    }
}
