/*
 * Checks that DynamicModelHelper.CheckModelAgainstDatabase marks model objects that the database
 * catalog lacks. For every reader call, sync or async, CatalogDatabase returns the same TABLE_NAME
 * and COLUMN_NAME rows, whatever the SQL. Its other query members throw NotSupportedException, so
 * the check passes only if it reads through readers alone. NoLinkChecker accepts each link and
 * reports no conditions.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;
using WelraTro.DataAccess;
using WelraTro.Framework.Meta;
using Xunit;

namespace WelraTro.Tests.Meta
{
    public class CatalogTests
    {
        private class CatalogDatabase : IDatabase
        {
            private readonly DataTable _columns = new DataTable();
            /// <summary>
            /// Each "Table.Column" string is split at the dot into the two cells. A string with
            /// another dot would give three values for two columns and fail on Add.
            /// </summary>
            public CatalogDatabase(params string[] tableColumns)
            {
                _columns.Columns.Add("TABLE_NAME");
                _columns.Columns.Add("COLUMN_NAME");
                foreach (var tc in tableColumns)
                    _columns.Rows.Add(tc.Split('.'));
            }
            public DbDataReader ExecuteReader(string sql, params DbParameter[] parameters) => _columns.CreateDataReader();
            public Action<string> Log { get; set; }
            public string ExecuteOnConnect { get; set; }
            public string ConnectionString => "";
            public string ServerName => "";
            public string DatabaseName => "";
            public int? CommandTimeout { get; set; }
            public ConnectionState Open() => ConnectionState.Open;
            public object ExecuteScalar(string sql, params DbParameter[] parameters) => throw new NotSupportedException();
            public DataTable FillTable(string sql, params DbParameter[] parameters) => throw new NotSupportedException();
            public DataSet FillDataSet(string sql, params DbParameter[] parameters) => throw new NotSupportedException();
            public int ExecuteNonQuery(string sql, params DbParameter[] parameters) => throw new NotSupportedException();
            public int ExecuteNonQuery(string sql, CommandType commandType, params DbParameter[] parameters) => throw new NotSupportedException();
            public Task<int> ExecuteNonQueryAsync(string sql, CancellationToken token, params DbParameter[] parameters) => throw new NotSupportedException();
            public DbDataReader ExecuteReader(string sql, CancellationToken token, params DbParameter[] parameters) => ExecuteReader(sql);
            public Task<DbDataReader> ExecuteReaderAsync(string sql, CancellationToken token, params DbParameter[] parameters) => Task.FromResult(ExecuteReader(sql));
            public DbDataReader ExecuteReader(string sql, CommandType commandType, params DbParameter[] parameters) => ExecuteReader(sql);
            public DbParameter CreateParameter(string name, object value) => throw new NotSupportedException();
            public void ClearPool() { }
            public void Dispose() { }
        }

        private class NoLinkChecker : ILinkChecker
        {
            public bool CheckLink(Link lnk) => true;
            public LinkConditionList AnalyzeLink(Link lnk, bool getConstantConditions = false) => new LinkConditionList();
        }

        [Fact]
        public void CheckAgainstDatabaseMarksMissingObjects()
        {
            var model = MetaModelTests.Load();
            // Customer has Name and RegionId but no Id column, and no Country table is listed at
            // all.
            var db = new CatalogDatabase("Sales.CustomerId", "Sales.PeriodId", "Sales.Amount", "Sales.Qty", "Customer.Name", "Customer.RegionId");
            DynamicModelHelper.CheckModelAgainstDatabase(model, db, null, new NoLinkChecker());

            // Amount is present, so it is valid or left unchecked. The other three asserts pin
            // which error type each missing object gets: a column, a link and a dimension.
            Assert.True(model.FindAttribute("Sales", "Amount").IsValidOrNotChecked);
            Assert.Equal(ErrorType.MissingColumn, model.FindAttribute("Customer", "Id").ErrorType);
            Assert.Equal(ErrorType.MissingLinkToAttributes, model.FindLinkByName("Sales", "Customer").ErrorType);
            Assert.Equal(ErrorType.EmptyDimension, model.FindDimension("Country").ErrorType);
        }
    }
}
