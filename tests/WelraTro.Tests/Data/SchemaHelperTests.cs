/*
 * Checks SchemaHelper's catalog queries against a fake executor. Helper hands each SQL string to a
 * lambda that records it in m_sql and returns a reader over m_rows. Tests set m_rows before a call
 * and then set it to null, so any further query would throw, and a repeated answer must come from
 * the helper's cache.
 */
using System;
using System.Data;
using System.Linq;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Data;
using Xunit;

namespace WelraTro.Tests.Data
{
    public class SchemaHelperTests
    {
        string m_sql;
        DataTable m_rows;

        SchemaHelper Helper()
        {
            return SchemaHelper.Create(sql => { m_sql = sql; return m_rows.CreateDataReader(); });
        }

        /// <summary>
        /// Each column's type is taken from its first non-DBNull value. A column holding only
        /// DBNull would make First throw.
        /// </summary>
        static DataTable Rows(string columns, params object[][] rows)
        {
            var table = new DataTable();
            var names = columns.Split(',');
            for (int i = 0; i < names.Length; i++) table.Columns.Add(names[i], rows.Select(r => r[i]).First(v => v != DBNull.Value).GetType());
            foreach (var row in rows) table.Rows.Add(row);
            return table;
        }

        [Fact]
        public void ColumnInfoIsReadOnceAndCached()
        {
            // The fake's column names differ from the catalog's, yet the values come back as name,
            // native type, ordinal and default. Id's DBNull default and Name's "('x')" default
            // test both cases.
            m_rows = Rows("n,t,o,d", new object[] { "Id", "int", 1, DBNull.Value }, new object[] { "Name", "nvarchar", 2, "('x')" });
            var helper = Helper();
            var info = helper.GetColumnInfo("dbo", "Orders");
            Assert.Contains("TABLE_NAME = N'Orders' AND TABLE_SCHEMA = N'dbo'", m_sql);
            Assert.Equal(new[] { "Id:int:1", "Name:nvarchar:2" }, info.Select(c => c.Name + ":" + c.NativeDataType + ":" + c.Ordinal));
            Assert.Equal("('x')", info["Name"].DefaultValue);
            m_rows = null;
            // With m_rows null, a new query would throw, so Assert.Same proves that the cached
            // collection is returned.
            Assert.Same(info, helper.GetColumnInfo("dbo", "Orders"));
        }

        [Fact]
        public void PrimaryKeysAndRelations()
        {
            m_rows = Rows("c", new object[] { "Id" });
            Assert.Equal(new[] { "Id" }, Helper().GetPrimaryKeys("dbo", "O'Neil"));
            // The quote in O'Neil is doubled inside the N'' literal.
            Assert.Contains("'PRIMARY KEY' AND c.TABLE_NAME = N'O''Neil'", m_sql);

            m_rows = Rows("k,ft,fc,pt,pc", new object[] { "FK_O_C", "Orders", "CustomerId", "Customers", "Id" });
            var rel = Helper().GetRelations("dbo", new[] { "Orders", "Customers" }).Single();
            Assert.Equal("Orders.CustomerId->Customers.Id", rel.FK_Table + "." + rel.FK_Column + "->" + rel.PK_Table + "." + rel.PK_Column);
        }

        [Fact]
        public void DataTypeKeysMatchSchemaTableColumn()
        {
            m_rows = Rows("s,t,c,v", new object[] { "dbo", "Orders", "Amount", "money" });
            var types = Helper().GetDataTypes(new[] { "[dbo].[Orders]" }, new[] { "Amount" });
            // Types are keyed by schema, table and column joined with dots. The bracketed
            // "[dbo].[Orders]" goes into the IN list unbracketed.
            Assert.Equal("money", types[StringUtils.JoinDotList("dbo", "Orders", "Amount")]);
            Assert.Contains("IN (N'dbo.Orders')", m_sql);
        }

        [Fact]
        public void PreparedTableColumnsServeColumnNames()
        {
            m_rows = Rows("TABLE_NAME,COLUMN_NAME", new object[] { "A", "x" }, new object[] { "B", "y" }, new object[] { "A", "z" });
            var helper = Helper();
            // One query serves all three tables. A collects x and z in row order, and C, which has
            // no rows, gets an empty list.
            helper.PrepareTableColumns(null, "dbo", new[] { "A", "B", "C" });
            m_rows = null;
            Assert.Equal(new[] { "x", "z" }, helper.GetColumnNames("dbo", "A"));
            Assert.Empty(helper.GetColumnNames("dbo", "C"));
        }
    }
}
