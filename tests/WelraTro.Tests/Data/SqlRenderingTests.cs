/*
 * Pins the exact T-SQL that SqlServerRenderer builds from query objects. The cases cover a full
 * select; paging, row count and temp-table wrappers; union, insert, update and delete; create and
 * alter table; string and date literals; and rejection of incomplete queries. OrdersQuery builds
 * one select shared by the first two tests, so a change there moves several expected strings.
 */
using System;
using System.Data;
using WelraTro.Toolkit.Data;
using WelraTro.Toolkit.Data.Render;
using Xunit;

namespace WelraTro.Tests.Data
{
    public class SqlRenderingTests
    {
        /// <summary>
        /// The Or clause is added as a sub-clause, so it renders in parentheses and is joined to
        /// the other terms by AND. HAVING compares the summed Amount with the number 100.
        /// </summary>
        static SelectQuery OrdersQuery()
        {
            var o = FromTerm.Parse("dbo.Orders", "o");
            var c = FromTerm.Parse("dbo.Customers", "c");
            var q = new SelectQuery { Top = 10 };
            q.Columns.Add(new SelectColumn("Name", c));
            q.Columns.Add(new SelectColumn("Amount", o, "Total", SqlAggregationFunction.Sum));
            q.FromClause.BaseTable = o;
            q.FromClause.Join(JoinType.LeftOuter, o, c, new JoinCondition("CustomerId", "Id"));
            q.WherePhrase.Terms.Add(WhereTerm.CreateBetween(SqlExpression.Field("Date", o), SqlExpression.Parameter("from"), SqlExpression.Parameter("to")));
            q.WherePhrase.Terms.Add(WhereTerm.CreateIn(SqlExpression.Field("Status", o), SqlExpressionCollection.FromList(new object[] { "A", 2 })));
            var or = new WhereClause(WhereClauseRelationship.Or);
            or.Terms.Add(WhereTerm.CreateIsNull(SqlExpression.Field("Region", c)));
            or.Terms.Add(WhereTerm.CreateCompare(SqlExpression.Field("Region", c), SqlExpression.Parameter("region"), CompareOperator.Like));
            q.WherePhrase.SubClauses.Add(or);
            q.GroupByTerms.Add(new GroupByTerm("Name", c));
            q.HavingPhrase.Terms.Add(WhereTerm.CreateCompare(SqlExpression.Aggregation(SqlAggregationFunction.Sum, SqlExpression.Field("Amount", o)), SqlExpression.Constant(SqlConstant.Number(100)), CompareOperator.Greater));
            q.OrderByTerms.Add(new OrderByTerm("Total", OrderByDirection.Descending));
            return q;
        }

        [Fact]
        public void SelectRendersJoinWhereGroupHavingOrderAndTop()
        {
            var renderer = new SqlServerRenderer();
            // Every name is bracketed and the alias follows its table. The string 'A' gets an N
            // prefix, while the number 2 stays bare.
            Assert.Equal("SELECT TOP 10 [c].[Name], SUM([o].[Amount]) AS [Total] FROM [dbo].[Orders] [o] LEFT OUTER JOIN [dbo].[Customers] [c] ON [o].[CustomerId] = [c].[Id]"
                + " WHERE [o].[Date] BETWEEN @from AND @to AND [o].[Status] IN (N'A', 2) AND ([c].[Region] IS NULL OR [c].[Region] LIKE @region)"
                + " GROUP BY [c].[Name] HAVING SUM([o].[Amount]) > 100 ORDER BY [Total] DESC", renderer.RenderSelect(OrdersQuery()));
            // WhereSql keeps the where text of the last render, without the WHERE keyword.
            Assert.StartsWith("[o].[Date] BETWEEN", renderer.WhereSql);
        }

        [Fact]
        public void PageRowCountAndTempTableWrapTheSelect()
        {
            var q = OrdersQuery();
            // Top -1 drops the TOP 10, as the count query below shows with no TOP.
            q.Top = -1;
            var renderer = new SqlServerRenderer();
            // Pages count from zero: page 2 of size 10 skips 2 × 10 = 20 rows. With 45 rows the
            // last page is 4, so page 9 is clamped to offset 4 × 10 = 40.
            Assert.EndsWith("ORDER BY [Total] DESC OFFSET 20 ROWS FETCH NEXT 10 ROWS ONLY", renderer.RenderPage(2, 10, 100, q));
            Assert.EndsWith("OFFSET 40 ROWS FETCH NEXT 10 ROWS ONLY", renderer.RenderPage(9, 10, 45, q));
            var count = renderer.RenderRowCount(q);
            // The count wraps the select as a subquery, and its ORDER BY is dropped.
            Assert.StartsWith("SELECT COUNT(*) AS [cnt] FROM (SELECT [c].[Name]", count);
            Assert.DoesNotContain("ORDER BY", count);
            Assert.Contains("INTO #t FROM [dbo].[Orders]", renderer.RenderCreateTempTable("#t", q));
        }

        [Fact]
        public void UnionInsertUpdateDeleteUseParameters()
        {
            var renderer = new SqlServerRenderer();
            var a = new SelectQuery();
            a.Columns.Add(new SelectColumn("Id"));
            a.FromClause.BaseTable = FromTerm.Parse("A");
            var b = new SelectQuery();
            b.Columns.Add(new SelectColumn("Id"));
            b.FromClause.BaseTable = FromTerm.Parse("B");
            var union = new SqlUnion();
            union.Add(a);
            // DistinctModifier.All on the second query renders UNION ALL between them.
            union.Add(b, DistinctModifier.All);
            Assert.Equal("SELECT [Id] FROM [A] UNION ALL SELECT [Id] FROM [B]", renderer.RenderQuery(union));

            // The arguments are table, identity expression and output parameter name. After the
            // insert, the identity is selected into @id.
            var insert = new InsertQuery("dbo.Orders", "SCOPE_IDENTITY()", "id");
            insert.Terms.Add(new UpdateTerm("Name", SqlExpression.Parameter("name")));
            Assert.Equal("INSERT INTO [dbo].[Orders] ([Name]) VALUES (@name); SELECT @id = SCOPE_IDENTITY()", renderer.RenderInsert(insert));

            var update = new UpdateQuery("Orders");
            update.Terms.Add(new UpdateTerm("Name", SqlExpression.Parameter("name")));
            update.WhereClause.Terms.Add(WhereTerm.CreateCompare(SqlExpression.Field("Id"), SqlExpression.Parameter("id"), CompareOperator.Equal));
            Assert.Equal("UPDATE [Orders] SET [Name] = @name WHERE [Id] = @id", renderer.RenderUpdate(update));

            var delete = new DeleteQuery("Orders");
            delete.WhereClause.Terms.Add(WhereTerm.CreateCompare(SqlExpression.Field("Id"), SqlExpression.Parameter("id"), CompareOperator.Equal));
            Assert.Equal("DELETE FROM [Orders] WHERE [Id] = @id", renderer.RenderDelete(delete));
        }

        [Fact]
        public void CreateAndAlterTable()
        {
            // The constructor's collation goes only on the string column, placed after DEFAULT and
            // before NULL. Id's Length -1 renders no length, and NOT NULL comes from IsNullable
            // false.
            var renderer = new SqlServerRenderer("Latin1_General_CI_AS");
            var create = new CreateTableQuery("T");
            create.Columns.Add(new TableColumn("Id") { DataType = DbType.Int32, Length = -1 });
            create.Columns.Add(new TableColumn("Name") { DataType = DbType.String, Length = 50, IsNullable = true, DefaultValue = "n/a" });
            create.Constraint.Name = "PK_T";
            create.Constraint.PrimaryKeys.Add("Id");
            // Carriage returns are removed so the expected text compares on "\n" alone.
            Assert.Equal("CREATE TABLE [T] (\n\t[Id] Int NOT NULL, \n\t[Name] NVarChar(50) DEFAULT N'n/a' COLLATE Latin1_General_CI_AS NULL, \nCONSTRAINT [PK_T] PRIMARY KEY ([Id])\n)\n",
                renderer.RenderCreateTable(create).Replace("\r", ""));

            var add = new AlterTableQuery("T", AlterTableOperation.AddColumn);
            add.Columns.Add(new TableColumn("Flag") { DataType = DbType.Boolean, Length = -1, IsNullable = true });
            Assert.Equal("ALTER TABLE [T] ADD\n\t[Flag] Bit NULL", renderer.RenderAlterTable(add).Replace("\r", ""));
            var drop = new AlterTableQuery("T", AlterTableOperation.DropColumn);
            drop.Columns.Add(new TableColumn("Flag"));
            Assert.Equal("ALTER TABLE [T] DROP COLUMN [Flag]", renderer.RenderAlterTable(drop));
            // A table rename renders as a call to sp_rename, not an ALTER TABLE.
            Assert.Equal("EXEC sp_rename N'T', N'T2'", renderer.RenderAlterTable(new AlterTableQuery("T", AlterTableOperation.RenameTable) { NewTableName = "T2" }));
        }

        /// <summary>
        /// The default adds N and doubles the quote. DisableUnicodePrefix drops the N, and
        /// CollateDefault appends COLLATE database_default.
        /// </summary>
        [Theory]
        [InlineData(false, false, "N'O''Brien'")]
        [InlineData(true, false, "'O''Brien'")]
        [InlineData(false, true, "N'O''Brien' COLLATE database_default")]
        public void StringLiteralsAreEscaped(bool noUnicode, bool collate, string expected)
        {
            var renderer = new SqlServerRenderer { DisableUnicodePrefix = noUnicode, CollateDefault = collate };
            Assert.Equal(expected, renderer.RenderExpression(SqlExpression.Constant(SqlConstant.String("O'Brien"))));
        }

        [Fact]
        public void DatesCastOnlyInSelectList()
        {
            var q = new SelectQuery();
            q.Columns.Add(new SelectColumn(SqlExpression.Constant(SqlConstant.Date(new DateTime(2024, 3, 5))), "D"));
            q.WherePhrase.Terms.Add(WhereTerm.CreateCompare(SqlExpression.Field("At"), SqlExpression.Constant(SqlConstant.Date(new DateTime(2024, 3, 5, 10, 30, 0))), CompareOperator.Less));
            // In the select list the date is cast from yyyymmdd. In WHERE it is compared as an ISO
            // string with milliseconds.
            Assert.Equal("SELECT cast('20240305' as datetime) AS [D] WHERE [At] < '2024-03-05T10:30:00.000'", new SqlServerRenderer().RenderSelect(q));
        }

        [Fact]
        public void InvalidQueriesAreRejected()
        {
            var renderer = new SqlServerRenderer();
            // An update with no SET terms and a select with no columns both throw
            // InvalidQueryException.
            Assert.Throws<InvalidQueryException>(() => renderer.RenderUpdate(new UpdateQuery("T")));
            Assert.Throws<InvalidQueryException>(() => renderer.RenderSelect(new SelectQuery()));
        }
    }
}
