/*
 * Test doubles for server-side code: a list-backed repository, a settings service stored in a
 * dictionary, and a database that records the SQL it is asked to run. Members the tests do not
 * need throw NotSupportedException, so any call to them from the code under test fails the test
 * instead of passing unnoticed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using WelraTro.Configuration;
using WelraTro.DataAccess;

namespace WelraTro.Tests.Server
{
    /// <summary>
    /// Rows is public so tests can seed data and inspect what the code under test created or
    /// deleted.
    /// </summary>
    public class MemoryRepository<T> : IRepository<T> where T : class
    {
        public readonly List<T> Rows = new List<T>();

        public string GetStorageName() => typeof(T).Name;
        public void Create(object entity) => Rows.Add((T)entity);
        IQueryable IRepository.Read() => Read();
        IQueryable IRepository.Read(bool noTracking) => Read();
        public void Update(object entity) { }
        public void Delete(object entity) => Rows.Remove((T)entity);
        public void Create(T entity) => Rows.Add(entity);
        /// <summary>
        /// Returns a snapshot of the rows, so deleting rows while enumerating a result does not
        /// disturb it.
        /// </summary>
        public IQueryable<T> Read() => Rows.ToList().AsQueryable();
        public IQueryable<T> Read(bool noTracking) => Read();
        /// <summary>
        /// Cross-context reads are not supported by this fake.
        /// </summary>
        public IQueryable<T> CrossCustomerRead(IEnumerable<Guid> customerIds, bool noTracking = true) => throw new NotSupportedException();
        public IQueryable<T> CrossTenantRead(IEnumerable<Guid> tenantIds, bool noTracking = true) => throw new NotSupportedException();
        public IQueryable<T> CrossOrgItemRead(IEnumerable<Guid> contextIds, bool noTracking = true) => throw new NotSupportedException();
        /// <summary>
        /// Stored objects are the caller's own instances, so updates have nothing to do.
        /// </summary>
        public void Update(T entity) { }
        public void Update(T entity, params Expression<Func<T, object>>[] properties) { }
        public void Delete(T entity) => Rows.Remove(entity);
        /// <summary>
        /// Compiles the predicate expression and runs it over the list, returning the number
        /// removed. raiseEvents, the table lock and the batch size are ignored.
        /// </summary>
        public int BatchDelete(Expression<Func<T, bool>> predicate, bool raiseEvents = true, bool useTableLock = false, int batchSize = 4000) => Rows.RemoveAll(new Predicate<T>(predicate.Compile()));
        public void Delete(Expression<Func<T, bool>> predicate) => Rows.RemoveAll(new Predicate<T>(predicate.Compile()));
        public T GetById(Expression<Func<T, bool>> matchFunc) => Read().FirstOrDefault(matchFunc);
        public Task<T> GetByIdAsync(Expression<Func<T, bool>> matchFunc, CancellationToken cancellationToken) => Task.FromResult(GetById(matchFunc));
        public bool Exists(Expression<Func<T, bool>> predicate) => Read().Any(predicate);
        public Task<bool> ExistsAsync(Expression<Func<T, bool>> predicate) => Task.FromResult(Exists(predicate));
    }

    public class FakeSettingsService : ISettingsService
    {
        /// <summary>
        /// Keyed by setting key and user id; settings without a user are stored under Guid.Empty.
        /// </summary>
        public readonly Dictionary<string, Setting> Settings = new Dictionary<string, Setting>();
        /// <summary>
        /// Holds the scope of the last Create or Update, so tests can check where a setting was
        /// written.
        /// </summary>
        public string LastScope;

        /// <summary>
        /// For key K and user g the entry name is K/g, so the same key for different users gives
        /// separate entries.
        /// </summary>
        private static string Id(string key, Guid userId) => key + "/" + userId;
        public string GetValueByKey(string key, params string[] scopes) => GetSettingByKey(key, scopes)?.Value;
        public string GetUserValueByKey(string key, Guid userId, params string[] scopes) => GetUserSettingByKey(key, userId, scopes)?.Value;
        /// <summary>
        /// There is no cache here, so this behaves the same as GetValueByKey.
        /// </summary>
        public string GetValueByKeyWithoutCaching(string key, params string[] scopes) => GetValueByKey(key, scopes);
        /// <summary>
        /// A lookup without a user is the user lookup with Guid.Empty, and every read ignores the
        /// scopes argument.
        /// </summary>
        public Setting GetSettingByKey(string key, params string[] scopes) => GetUserSettingByKey(key, Guid.Empty, scopes);
        public Setting GetUserSettingByKey(string key, Guid userId, params string[] scopes) => Settings.TryGetValue(Id(key, userId), out var s) ? s : null;
        public string[] GetScopes() => new[] { "Master", "Customer", "Tenant" };
        /// <summary>
        /// Create overwrites an existing entry just as Update does.
        /// </summary>
        public void Create(Setting setting, string scope) => Update(setting, scope);
        public void Update(Setting setting, string scope) { LastScope = scope; Settings[Id(setting.Key, setting.UserId)] = setting; }
        /// <summary>
        /// A null user id deletes the setting stored under Guid.Empty, and removing a missing key
        /// does nothing.
        /// </summary>
        public void Delete(string key, Guid? userId, string scope) => Settings.Remove(Id(key, userId ?? Guid.Empty));
        public IEnumerable<Setting> GetUserSettingsByKeys(IEnumerable<string> keys, Guid userId, string scope) => throw new NotSupportedException();
        public IEnumerable<string> GetAllValuesOfType(Guid? userId, Type type, string scope) => throw new NotSupportedException();
        public IEnumerable<Setting> GetAll(Guid? userId, string scope) => throw new NotSupportedException();
        public Dictionary<Guid, string> GetAllByUsers(IEnumerable<Guid> userIds, string key, string scope) => throw new NotSupportedException();
        public void DeleteAll(string scope) => throw new NotSupportedException();
        public void DeleteAll(Guid? userId, string scope) => throw new NotSupportedException();
        public void Dispose() { }
    }

    public class ScriptDatabase : IDatabase
    {
        /// <summary>
        /// Every SQL text passed to the params ExecuteNonQuery overload, in call order.
        /// </summary>
        public readonly List<string> Executed = new List<string>();

        /// <summary>
        /// Only this overload is recorded, and it always reports one affected row; the overload
        /// taking a CommandType throws instead.
        /// </summary>
        public int ExecuteNonQuery(string sql, params DbParameter[] parameters) { Executed.Add(sql); return 1; }
        public Action<string> Log { get; set; }
        public string ExecuteOnConnect { get; set; }
        /// <summary>
        /// Fixed connection details; no connection is ever opened.
        /// </summary>
        public string ConnectionString => "test";
        public string ServerName => "server";
        public string DatabaseName => "db";
        public int? CommandTimeout { get; set; }
        /// <summary>
        /// Open throws, so code that opens a connection before executing SQL cannot run against
        /// this fake.
        /// </summary>
        public ConnectionState Open() => throw new NotSupportedException();
        public object ExecuteScalar(string sql, params DbParameter[] parameters) => throw new NotSupportedException();
        public DataTable FillTable(string sql, params DbParameter[] parameters) => throw new NotSupportedException();
        public DataSet FillDataSet(string sql, params DbParameter[] parameters) => throw new NotSupportedException();
        public int ExecuteNonQuery(string sql, CommandType commandType, params DbParameter[] parameters) => throw new NotSupportedException();
        public Task<int> ExecuteNonQueryAsync(string sql, CancellationToken cancellationToken, params DbParameter[] parameters) => throw new NotSupportedException();
        public DbDataReader ExecuteReader(string sql, CancellationToken cancellationToken, params DbParameter[] parameters) => throw new NotSupportedException();
        public Task<DbDataReader> ExecuteReaderAsync(string sql, CancellationToken cancellationToken, params DbParameter[] parameters) => throw new NotSupportedException();
        public DbDataReader ExecuteReader(string sql, params DbParameter[] parameters) => throw new NotSupportedException();
        public DbDataReader ExecuteReader(string sql, CommandType commandType, params DbParameter[] parameters) => throw new NotSupportedException();
        public DbParameter CreateParameter(string name, object value) => throw new NotSupportedException();
        public void ClearPool() { }
        public void Dispose() { }
    }
}
