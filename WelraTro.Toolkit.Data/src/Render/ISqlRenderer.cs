/*
 * Declares the operations a SQL dialect renderer offers, turning query objects for select, insert,
 * update, delete, union, paging, views, temp tables and table DDL into SQL text. DateFormat and
 * CollateDefault change how literals are written.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
namespace WelraTro.Toolkit.Data.Render
{
    public interface ISqlRenderer
    {
        string DateFormat { get; set; }
        bool CollateDefault { get; set; }

        string DefaultStringType { get; }

        string RenderQuery(QueryStatement query);

        string Render(FromTerm table);

        string RenderExpression(SqlExpression expr);

        string RenderExpressions(IEnumerable<UpdateTerm> terms, bool useAlias = false);

        string RenderSelect(SelectQuery query);

        /// <summary>
        /// In SqlServerRenderer this is set on every RenderSelect call to the text written by
        /// WhereClause for that query's where phrase.
        /// </summary>
        string WhereSql { get; }

        string RenderRowCount(SelectQuery query);

        string RenderPage(int pageIndex, int pageSize, int totalRowCount, SelectQuery query);

        string RenderCreateTempTable(string name, SelectQuery query);

        string RenderCreateView(string schema, string name, SelectQuery query);

        string RenderDropExistingView(string schema, string name);

        string RenderDropTempTable(string name);

        string RenderUpdate(UpdateQuery query);

        string RenderInsert(InsertQuery query);

        string RenderDelete(DeleteQuery query);

        string RenderUnion(SqlUnion union);

        string RenderCreateTable(CreateTableQuery query);

        string RenderAlterTable(AlterTableQuery query);
    }
}
