/*
 * Helpers that build commands, adapters and parameters from a DbConnection and run queries into a
 * DataTable or DataSet. FillTable and FillDataSet go through CreateDbDataAdapter, which takes the
 * provider factory from the connection and builds its select command with CreateDbCommand, so the
 * SQL text of every query they run is logged.
 */
using WelraTro.Toolkit.Collections.Generic;
using static WelraTro.Toolkit.Logger;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace WelraTro.Toolkit.Data
{
    public static class DbConnectionExtensions
    {
        /// <summary>
        /// The SQL text is logged before the command is returned; parameters are attached only when
        /// the array is non-empty.
        /// </summary>
        public static DbCommand CreateDbCommand(this DbConnection connection, string sql, params DbParameter[] parameters)
        {
            DbCommand result = connection.CreateCommand();
            result.CommandText = sql;

            Sql.LogInfo(sql);
            if (parameters != null && parameters.Any())
            {
                // Only parameter names are written to the log; values are left out.
                Sql.LogInfo(string.Join(", ", parameters.Select(p => p.ParameterName)));
            }

            if (!parameters.IsNullOrEmpty())
            {
                result.Parameters.AddRange(parameters);
            }

            return result;
        }
        public static DbDataAdapter CreateDbDataAdapter(this DbConnection connection, string sql, params DbParameter[] parameters)
        {
            // Throws InvalidOperationException when no provider factory matches the connection.
            DbProviderFactory factory = DbProviderFactories.GetFactory(connection) ?? throw new InvalidOperationException("Could not locate a matching database factory for the context.");
            DbDataAdapter dataAdapter = factory.CreateDataAdapter();
            dataAdapter.SelectCommand = connection.CreateDbCommand(sql, parameters);

            return dataAdapter;
        }
        public static DbParameter CreateParameter(this DbConnection connection, string name, object value)
        {
            DbProviderFactory factory = DbProviderFactories.GetFactory(connection) ?? throw new InvalidOperationException("Could not locate a matching database factory for the context.");
            DbParameter result = factory.CreateParameter();
            result.ParameterName = name;
            // A null value becomes DBNull.Value, the form providers expect for SQL NULL.
            result.Value = value ?? DBNull.Value;

            return result;
        }

        public static DataTable FillTable(this DbConnection connection, string sql, int? timeout, params DbParameter[] parameters)
        {
            using (DbDataAdapter dataAdapter = connection.CreateDbDataAdapter(sql, parameters))
            {
                // A null timeout leaves the command's default timeout in place; the adapter is
                // disposed once the fill returns.
                if (timeout != null)
                {
                    dataAdapter.SelectCommand.CommandTimeout = timeout.Value;
                }

                var table = new DataTable();
                dataAdapter.Fill(table);
                return table;
            }
        }
        public static DataSet FillDataSet(this DbConnection connection, string sql, int? timeout, params DbParameter[] parameters)
        {
            using (DbDataAdapter dataAdapter = connection.CreateDbDataAdapter(sql, parameters))
            {
                if (timeout != null)
                {
                    dataAdapter.SelectCommand.CommandTimeout = timeout.Value;
                }

                var table = new DataSet();
                dataAdapter.Fill(table);
                return table;
            }
        }
    }
}
