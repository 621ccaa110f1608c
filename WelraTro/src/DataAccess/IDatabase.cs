/*
 * Contract for a disposable handle on a database given by ConnectionString. It exposes the server
 * and database names, opens the connection and reports its ConnectionState, and runs raw SQL as
 * scalar, non-query, reader, DataTable or DataSet calls. Each call takes a params array of
 * DbParameter values, which CreateParameter builds from a name and value, so a call may pass none.
 * Log and ExecuteOnConnect are settable, and CommandTimeout is nullable, so it can be left unset.
 */
using System;
using System.Data.Common;
using System.Data;
using System.Threading.Tasks;
using System.Threading;

namespace WelraTro.DataAccess
{
	public interface IDatabase : IDisposable
	{
		Action<string> Log { get; set; }
		string ExecuteOnConnect { get; set; }
		string ConnectionString { get; }
		string ServerName { get; }
		string DatabaseName { get; }
		ConnectionState Open();
		int? CommandTimeout { get; set; }
		object ExecuteScalar(string sql, params DbParameter[] parameters);
		DataTable FillTable(string sql, params DbParameter[] parameters);
		DataSet FillDataSet(string sql, params DbParameter[] parameters);
		int ExecuteNonQuery(string sql, params DbParameter[] parameters);
		/// <summary>
		/// Overload taking a CommandType, so the text can be run as a stored procedure name instead
		/// of SQL text.
		/// </summary>
		int ExecuteNonQuery(string sql,CommandType commandType ,params DbParameter[] parameters);
		Task<int> ExecuteNonQueryAsync(string sql, CancellationToken cancellationToken, params DbParameter[] parameters);
		DbDataReader ExecuteReader(string sql, CancellationToken cancellationToken, params DbParameter[] parameters);
		Task<DbDataReader> ExecuteReaderAsync(string sql, CancellationToken cancellationToken, params DbParameter[] parameters);
		DbDataReader ExecuteReader(string sql, params DbParameter[] parameters);
		DbDataReader ExecuteReader(string sql, CommandType commandType, params DbParameter[] parameters);
		DbParameter CreateParameter(string name, object value);
		void ClearPool();
	}
}
