/*
 * Describes database connections and table schemas. ConnectionInfo carries a provider kind,
 * server, database and credentials, plus a name and description, and its constructors route the
 * connection values through Init. DataTableInfo and DataColumnInfo hold schema facts, and
 * DataColumnInfoCollection fills a list of DataColumnInfo from the columns of an ADO.NET
 * DataTable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace WelraTro.Toolkit.Data
{
    public enum ProviderType
    {
        SQLServer,
        OracleServer,
        OleDbServer,
        Informix,
        DB2OleDbServer,
        ODBCServer
    }

    public interface IProvider
    {
        ProviderType ProviderType { get; set; }
    }

    #region Connections

    public interface IConnectionInfo : IProvider
    {
        /// <summary>
        /// Server Name
        /// </summary>
        string Server { get; set; }

        /// <summary>
        /// Database Name
        /// </summary>
        string Database { get; set; }

        /// <summary>
        /// 账户Id
        /// </summary>
        string User { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        string Password { get; set; }

        /// <summary>
        /// Get connection string.
        /// </summary>
        /// <returns>connection string</returns>
        string GetConnectionString();
    }


    public class ConnectionInfo : IConnectionInfo, INamedObject
    {
        public ConnectionInfo()
        {
        }

        /// <summary>
        /// Copies the provider kind, server, database, user and password from another connection;
        /// Name and Description stay null, unlike the three-argument overload.
        /// </summary>
        public ConnectionInfo(IConnectionInfo info)
            : this(info.ProviderType, info.Server, info.Database, info.User, info.Password)
        { }

        public ConnectionInfo(string name, string description, IConnectionInfo info)
            : this(name, description, info.ProviderType, info.Server, info.Database, info.User, info.Password)
        { }

        public ConnectionInfo(string name, string description)
        {
            Name = name;
            Description = description;
        }

        /// <summary>
        /// Sets Name and Description through the two-argument constructor, then sets the connection
        /// values through Init.
        /// </summary>
        public ConnectionInfo(string name, string description, ProviderType provider, string server, string database,
                              string user, string password)
            : this(name, description)
        {
            Init(provider, server, database, user, password);
        }

        public ConnectionInfo(ProviderType provider, string server, string database, string user, string password)
        {
            Init(provider, server, database, user, password);
        }

        protected void Init(IConnectionInfo info)
        {
            Init(info.ProviderType, info.Server, info.Database, info.User, info.Password);
        }

        /// <summary>
        /// The one place where the five connection values are assigned, shared by the constructors
        /// and by derived classes.
        /// </summary>
        protected void Init(ProviderType provider, string server, string database, string user, string password)
        {
            ProviderType = provider;
            Server = server;
            Database = database;
            User = user;
            Password = password;
        }

        public string Name { get; set; }

        public string Description { get; set; }

        public ProviderType ProviderType { get; set; }

        public string Server { get; set; }

        public string Database { get; set; }

        public string User { get; set; }

        /// <summary>
        /// Virtual, so a derived class can override how the password is stored or returned.
        /// </summary>
        public virtual string Password { get; set; }

        /// <summary>
        /// Delegates to StringUtils.ObjectToString with this object; being virtual, it can be
        /// overridden by derived classes.
        /// </summary>
        public virtual string GetConnectionString()
        {
            return StringUtils.ObjectToString(this);
        }
    }

    #endregion

    #region Database Schema

    public class DataTableInfo
    {
        public DataTableInfo()
        {
            Columns = new List<DataColumnInfo>();
        }

        public string TableName { get; set; }

        /// <summary>
        /// Created empty in the constructor and assignable only inside the class, so callers add to
        /// the list rather than replace it.
        /// </summary>
        public List<DataColumnInfo> Columns { get; private set; }
    }

    public class DataColumnInfo : NamedObject
    {
        public int Length { get; set; }

        public DbType DataType { get; set; }

        public String NativeDataType { get; set; }

        public Boolean IsNullable { get; set; }

        public int Ordinal { get; set; }

        public int Precision { get; set; }

        public int Scale { get; set; }

        public object DefaultValue { get; set; }
    }

    public class DataColumnInfoCollection : NamedObjectCollection<DataColumnInfo>
    {
        public DataColumnInfoCollection()
        { }

        public DataColumnInfoCollection(DataTable table)
            : this(table.Columns)
        { }

        /// <summary>
        /// Makes one DataColumnInfo per column, in collection order. Scale and precision come from
        /// the ExtendedProperties keys "scale" and "prec". A missing key yields null and therefore
        /// 0, a boxed int is used as is, and a value of any other type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public DataColumnInfoCollection(DataColumnCollection columns)
        {
            foreach (DataColumn col in columns)
            {
                var ci = new DataColumnInfo
                             {
                                 Name = col.ColumnName,
                                 Length = col.MaxLength,
                                 IsNullable = col.AllowDBNull,
                                 DataType = DbTypeMapping.Lookup(col.DataType).DbType,
                                 Ordinal = col.Ordinal,
                                 DefaultValue = col.DefaultValue,
                                 Scale = (int?)col.ExtendedProperties["scale"] ?? 0,
                                 Precision = (int?)col.ExtendedProperties["prec"] ?? 0
                             };
                Add(ci);
            }
        }
    }

    #endregion
}
