/*
 * Extension methods on IDatabase that compose SQL Server statements and run them through the
 * interface's ExecuteScalar, ExecuteReader, ExecuteNonQuery and FillTable members. The overloads
 * taking key/value pairs first turn each pair into a provider parameter with CreateParameter, and
 * several typed readers pass values through ChangeType, which maps null and DBNull to default(T).
 * Names and literals spliced into SQL text are escaped by doubling closing brackets or single
 * quotes. ExecuteScript strips comments, splits a script into GO-separated batches and runs them
 * in order, while GetCollation keeps a cache shared by all threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Data;
using System.Data.Common;

namespace WelraTro.DataAccess
{
    public static class DatabaseExtensions
    {
        /// <summary>
        /// Maps each enum value to the permission_name text that fn_my_permissions returns; a value
        /// missing from this map makes the lookups below throw KeyNotFoundException.
        /// </summary>
        private static readonly IDictionary<DatabasePermission, string> PermissionNames =
            new Dictionary<DatabasePermission, string>
            {
                {DatabasePermission.Alter, "ALTER"},
                {DatabasePermission.Insert, "INSERT"},
                {DatabasePermission.Delete, "DELETE"},
                {DatabasePermission.CreateDatabase, "CREATE DATABASE"},
                {DatabasePermission.CreateTable, "CREATE TABLE"},
                {DatabasePermission.CreateView, "CREATE VIEW"}
            };

        private const string DefaultSchema = "dbo";

        private static string GetPermissionFilter(IEnumerable<DatabasePermission> permissions)
        {
            // Quotes each mapped name, so Insert and Delete give permission_name IN
            // ('INSERT','DELETE').
            var filter = string.Join(",", permissions.Select(p => "'" + PermissionNames[p] + "'"));
            return $"permission_name IN ({filter})";
        }

        private static string GetPermissionQuery(string column, IEnumerable<DatabasePermission> permissions)
        {
            // fn_my_permissions(NULL, 'DATABASE') lists the effective permissions of the current
            // principal on the current database, one row per permission.
            return $"SELECT {column} FROM fn_my_permissions(NULL, 'DATABASE') WHERE {GetPermissionFilter(permissions)}";
        }

        public static bool HasPermissions(this IDatabase database, params DatabasePermission[] permissions)
        {
            // True only when the number of matching rows equals the number of arguments; passing
            // the same permission twice yields one row against a length of two, so the result is
            // false.
            return database.ExecuteScalar<int>(GetPermissionQuery("count(*)", permissions)) == permissions.Length;
        }

        public static IEnumerable<DatabasePermission> MissingPermissions(this IDatabase database, params DatabasePermission[] permissions)
        {
            // ExecuteScalarArray is a lazy iterator, so each All call below re-runs the query, and
            // nothing runs until the returned sequence is enumerated.
            var foundPermissions = database.ExecuteScalarArray<string>(GetPermissionQuery("permission_name", permissions));
            return permissions.Where(p =>
            {
                var name = PermissionNames[p];
                return foundPermissions.All(f => f != name);
            });
        }

        public static string GetLogin(this IDatabase database)
        {
            // ORIGINAL_LOGIN returns the login that opened the connection, even when the session
            // is impersonating another principal.
            return database.ExecuteScalar<string>("SELECT ORIGINAL_LOGIN()");
        }

        public static T ExecuteScalar<T>(this IDatabase context, string sql, KeyValuePair<string, object>[] parameters)
        {
            // These pair-based overloads build DbParameter objects through the same IDatabase and
            // delegate to the DbParameter overload of the same call.
            return context.ExecuteScalar<T>(sql, parameters.Select(i => context.CreateParameter(i.Key, i.Value)).ToArray());
        }

        public static IDataReader ExecuteReader(this IDatabase context, string sql, KeyValuePair<string, object>[] parameters)
        {
            return context.ExecuteReader(sql, parameters.Select(i => context.CreateParameter(i.Key, i.Value)).ToArray());
        }

        public static int ExecuteNonQuery(this IDatabase context, string sql, KeyValuePair<string, object>[] parameters)
        {
            return context.ExecuteNonQuery(sql, parameters.Select(i => context.CreateParameter(i.Key, i.Value)).ToArray());
        }

        public static void ExecuteSequence(this IDatabase context, params string[] sqlStatements)
        {

            // A single statement runs directly; several are each passed as a parameter and run by
            // sp_executesql in one command.
            if (sqlStatements.Length == 1)
            {
                context.ExecuteNonQuery(sqlStatements[0]);
                return;
            }

            var parameters = sqlStatements.Select((s, i) => context.CreateParameter("p" + i, s));
            // For two statements this builds "EXEC sp_executesql @p0" and "EXEC sp_executesql @p1"
            // on separate lines, bound to parameters p0 and p1.
            var sql = string.Join(Environment.NewLine, sqlStatements.Select((s, i) => "EXEC sp_executesql @p" + i));
            context.ExecuteNonQuery(sql, parameters.ToArray());
        }

        public static DataTable FillTable(this IDatabase context, string sql, KeyValuePair<string, object>[] parameters)
        {
            return context.FillTable(sql, parameters.Select(i => context.CreateParameter(i.Key, i.Value)).ToArray());
        }

        public static T ExecuteScalar<T>(this IDatabase context, string sql, params DbParameter[] parameters)
        {
            return ChangeType<T>(context.ExecuteScalar(sql, parameters));
        }

        public static T ExecuteScalar<T>(this IDatabase context, string sql)
        {
            return ChangeType<T>(context.ExecuteScalar(sql, null));
        }

        public static DataRow FillRow(this IDatabase context, string sql, params DbParameter[] parameters)
        {
            var dt = context.FillTable(sql, parameters);
            // Returns the first row, or null when the query produced no rows.
            return dt.Rows.Count < 1 ? null : dt.Rows[0];
        }

        public static IEnumerable<T> ExecuteScalarArray<T>(this IDatabase database, string sql, params DbParameter[] parameters)
        {
            using (var reader = database.ExecuteReader(sql, parameters))
            {
                while (reader.Read())
                {
                    // Only the first column of each row is read and converted.
                    yield return ChangeType<T>(reader.GetValue(0));
                }
            }
        }

        public static bool ExecuteBool(this IDatabase cmd, string sql, params DbParameter[] parameters)
        {
            var value = cmd.ExecuteScalar(sql, parameters);
            // Null and DBNull both count as false; any other value goes through Convert.ToBoolean.
            return value != null && value != DBNull.Value && Convert.ToBoolean(value);
        }

        public static void ExecuteScript(this IDatabase context, string sqlScript, Action<string, int> log = null)
        {

            // Batches run in order; once one throws, those before it have already executed and
            // later ones are not attempted.
            foreach(var script in SqlScriptSplitter(sqlScript)) {

                try
                {
                    var affected = context.ExecuteNonQuery(script);
                    // The callback receives each batch with its affected-row count; on failure it
                    // receives the error text with -1.
                    log?.Invoke(script, affected);
                }
                catch(Exception ex)
                {
                    // Connection details are appended to the message so the wrapped
                    // SqlScriptException shows the login, server and database involved.
                    var info = GetConnectionDetails(context);
                    log?.Invoke($"An exception was thrown while running SQL script {info}:\r\n\r\n{script}\r\n\r\n{ex}", -1);

                    throw new SqlScriptException(ex.Message + Environment.NewLine + info, script, ex);
                }
            }
        }

        public static int GetRowCount(this IDatabase database, string tableOrViewName, string schema = null)
        {
            var sql = $"SELECT count(*) FROM [{EscapeIdentifier(schema ?? DefaultSchema)}].[{EscapeIdentifier(tableOrViewName)}]";
            // count(*) comes back as a boxed int, which this direct unboxing cast needs.
            return (int)database.ExecuteScalar(sql);
        }

        public static void ClearTable(this IDatabase database, string tableName, string schema = null)
        {
            var sql = $"DELETE FROM [{EscapeIdentifier(schema ?? DefaultSchema)}].[{EscapeIdentifier(tableName)}]";
            database.ExecuteNonQuery(sql);
        }

        private static string GetConnectionDetails(this IDatabase database)
        {
            try
            {
                return $"(user: {GetLogin(database)}, server: {database.ServerName}, database: {database.DatabaseName})";
            }
            catch
            {
                // Swallowing errors here keeps a failure while gathering details from hiding the
                // script exception being reported.
                return string.Empty;
            }
        }

        /// <summary>
        /// Shared across threads and guarded by a lock on itself; the key pairs the connection
        /// string with the query text.
        /// </summary>
        private static readonly Dictionary<string, string> Collations = new System.Collections.Generic.Dictionary<string, string>();

        /// <summary>
        /// The key joins the connection string with the query text, so databases reached through
        /// different connection strings are cached separately.
        /// </summary>
        public static string GetCollation(this IDatabase database)
        {
            var colSql = $"SELECT CONVERT (nvarchar(128), DATABASEPROPERTYEX('{EscapeLiteral(database.DatabaseName)}','collation'))";
            var key = database.ConnectionString + colSql;
            string collation;
            lock (Collations)
            {
                // The lock is released while the query runs, so two threads may both query and the
                // later write stores the same key again.
                if (Collations.TryGetValue(key, out collation))
                    return collation;
            }

            collation = database.ExecuteScalar(colSql) as string;
            lock (Collations)
            {
                Collations[key] = collation;
            }

            return collation;
        }

        internal static IEnumerable<string> SqlScriptSplitter(string sqlScript)
        {
            // The pattern matches quoted literals, tabs and line breaks, line comments and block
            // comments; the evaluator removes only the comments, keeping literals whole so "--"
            // inside quotes survives.
            return Regex.Split(
                    Regex.Replace(sqlScript,
                        "('(''|[^'])*')|[\\t\\r\\n]|(--[^\\r\\n]*)|(/\\*[\\w\\W]*?(?=\\*/)\\*/)",
                        (i) => i.Value.StartsWith("/*") ? string.Empty : i.Value.StartsWith("--") ? string.Empty : i.Value,
                        RegexOptions.Singleline),
                @"^\s*GO\s*\r?$",
                RegexOptions.IgnoreCase | RegexOptions.Multiline)
                .Select(i => i.Trim()).Where(ret => ret.Length > 0);
        }

        private static T ChangeType<T>(object value)
        {
            if (value == null || value == DBNull.Value) return default(T);
            // Convert.ChangeType converts between IConvertible types, for example a long count
            // into an int.
            var result = Convert.ChangeType(value, typeof(T));
            return (T)result;
        }

        private static string EscapeIdentifier(string name)
        {
            // "a]b" becomes "a]]b" so the name stays inside its brackets; null passes through as
            // null.
            return name?.Replace("]", "]]");
        }

        private static string EscapeLiteral(string value)
        {
            // "O'Neil" becomes "O''Neil" for use inside a quoted SQL literal; null passes through
            // as null.
            return value?.Replace("'", "''");
        }


        public static IEnumerable<T> ExecuteVector<T>(this IDatabase database, string sql)
        {
            var list = new List<T>();
            using (var reader = database.ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    // Unlike ExecuteScalarArray, this casts the first column directly with no
                    // conversion and reads every row before returning.
                    list.Add((T)reader.GetValue(0));
                }
            }
            return list;
        }

        public static bool TableExists(this IDatabase database, string tableName, string tableSchema = null)
        {
            var sql = "SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME=N'" + EscapeLiteral(tableName) + "' AND TABLE_TYPE='BASE TABLE'";
            if (!string.IsNullOrEmpty(tableSchema))
                sql += " AND TABLE_SCHEMA=N'" + EscapeLiteral(tableSchema) + "'";
            // When no table matches, ExecuteScalar returns null, which Convert.ToInt32 turns into
            // 0, giving false.
            return Convert.ToInt32(database.ExecuteScalar(sql)) > 0;
        }

        public static bool DatabaseEmpty(this IDatabase database, string databaseName = null)
        {
            var sql = "";
            if (!string.IsNullOrWhiteSpace(databaseName))
                sql = $"USE [{EscapeIdentifier(databaseName)}];";

            sql += "SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE = 'base table'";
            return Convert.ToInt32(database.ExecuteScalar(sql)) < 1;
        }
    }
}
