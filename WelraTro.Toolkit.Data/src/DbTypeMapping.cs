/*
 * Static lookup that links a CLR type with matching DbType, SqlDbType and AccessDbType values, so
 * knowing any one of them finds the entry holding the others. The static constructor fills one
 * Hashtable, keyed by all four values of every entry. Boxed values of different enum types never
 * compare equal, so the four kinds of key do not collide. Each Lookup overload goes through
 * TableLookup, which throws ApplicationException for any key that was not registered.
 */
using System;
using System.Collections;
using System.Data;

namespace WelraTro.Toolkit.Data
{
    public sealed class DbTypeMapping
    {
        private static readonly Hashtable s_table;

        static DbTypeMapping()
        {
            s_table = new Hashtable();

            // Registration order decides shared keys: AccessDbType.Number finds the byte entry,
            // Currency the decimal entry, Text the Guid entry and Attachment the byte[] entry.
            AddEntry(new DbTypeMapEntry(typeof(bool), DbType.Boolean, SqlDbType.Bit, AccessDbType.YesNo));
            AddEntry(new DbTypeMapEntry(typeof(byte), DbType.Byte, SqlDbType.TinyInt, AccessDbType.Number));
            AddEntry(new DbTypeMapEntry(typeof(byte[]), DbType.Binary, SqlDbType.Image, AccessDbType.Attachment));
            AddEntry(new DbTypeMapEntry(typeof(DateTime), DbType.DateTime, SqlDbType.DateTime, AccessDbType.DateTime));
            AddEntry(new DbTypeMapEntry(typeof(decimal), DbType.Decimal, SqlDbType.Decimal, AccessDbType.Currency));
            AddEntry(new DbTypeMapEntry(typeof(double), DbType.Double, SqlDbType.Float, AccessDbType.Currency));
            AddEntry(new DbTypeMapEntry(typeof(float), DbType.Single, SqlDbType.Real, AccessDbType.Currency));
            AddEntry(new DbTypeMapEntry(typeof(Guid), DbType.Guid, SqlDbType.UniqueIdentifier, AccessDbType.Text));
            AddEntry(new DbTypeMapEntry(typeof(Int16), DbType.Int16, SqlDbType.SmallInt, AccessDbType.Number));
            AddEntry(new DbTypeMapEntry(typeof(Int32), DbType.Int32, SqlDbType.Int, AccessDbType.Number));
            AddEntry(new DbTypeMapEntry(typeof(Int64), DbType.Int64, SqlDbType.BigInt, AccessDbType.Number));
            AddEntry(new DbTypeMapEntry(typeof(object), DbType.Object, SqlDbType.Variant, AccessDbType.Attachment));
            AddEntry(new DbTypeMapEntry(typeof(string), DbType.String, SqlDbType.NVarChar, AccessDbType.Text));
            // typeof(string) already maps to the String entry, so this one is reached only through
            // DbType.Xml, SqlDbType.NText or AccessDbType.Memo.
            AddEntry(new DbTypeMapEntry(typeof(string), DbType.Xml, SqlDbType.NText, AccessDbType.Memo));
        }

        public DbTypeMapping()
        {
        }

        /// <summary>
        /// Each of the four keys is added only if absent, so the first entry registered for a key
        /// wins and later ones are skipped silently.
        /// </summary>
        private static void AddEntry(DbTypeMapEntry entry)
        {
            if (!s_table.ContainsKey(entry.Type))
            {
                s_table.Add(entry.Type, entry);
            }

            if (!s_table.ContainsKey(entry.DbType))
            {
                s_table.Add(entry.DbType, entry);
            }

            if (!s_table.ContainsKey(entry.SqlDbType))
            {
                s_table.Add(entry.SqlDbType, entry);
            }

            if (!s_table.ContainsKey(entry.AccessDbType))
            {
                s_table.Add(entry.AccessDbType, entry);
            }
        }

        public static DbTypeMapEntry Lookup(DbType dbType)
        {
            return TableLookup(dbType);
        }

        public static DbTypeMapEntry Lookup(SqlDbType dbType)
        {
            return TableLookup(dbType);
        }
        public static DbTypeMapEntry Lookup(AccessDbType dbType)
        {
            return TableLookup(dbType);
        }

        public static DbTypeMapEntry Lookup(Type type)
        {
            return TableLookup(type);
        }

        /// <summary>
        /// Takes the key as object so one Hashtable serves all four key kinds.
        /// </summary>
        private static DbTypeMapEntry TableLookup(object type)
        {
            if(!s_table.Contains(type))
            {
                throw new ApplicationException("Cannot convert unsupported type " + type.GetType().FullName);
            }
            return (DbTypeMapEntry)s_table[type];
        }

        /// <summary>
        /// Holds one row of the mapping; it is a struct, so Lookup hands back a copy.
        /// </summary>
        public struct DbTypeMapEntry
        {
            public Type Type;
            public DbType DbType;
            public SqlDbType SqlDbType;
            public AccessDbType AccessDbType;

            internal DbTypeMapEntry(Type type, DbType dbType, SqlDbType sqlDbType, AccessDbType accessDbType)
            {
                Type = type;
                DbType = dbType;
                SqlDbType = sqlDbType;
                AccessDbType = accessDbType;
            }

            internal string SqlDbTypeName
            {
                get
                {
                    // Variant gives "SQL_Variant"; any other value gives its enum name, e.g.
                    // "NVarChar".
                    return SqlDbType == SqlDbType.Variant ? "SQL_Variant" : SqlDbType.ToString();
                }
            }

            internal SqlDataType SqlDataType
            {
                get
                {
                    // Groups DbType values into four categories, with Guid counted as String.
                    // Unlisted values throw NotSupportedException, including Binary and Object, so
                    // this property throws for the byte[] and object entries.
                    switch (DbType)
                    {
                        case DbType.AnsiString:
                        case DbType.AnsiStringFixedLength:
                        case DbType.Xml:
                        case DbType.String:
                        case DbType.StringFixedLength:
                        case DbType.Guid:
                            return SqlDataType.String;
                        case DbType.VarNumeric:
                        case DbType.Byte:
                        case DbType.Currency:
                        case DbType.Decimal:
                        case DbType.Double:
                        case DbType.Int16:
                        case DbType.Int32:
                        case DbType.Int64:
                        case DbType.SByte:
                        case DbType.Single:
                        case DbType.UInt16:
                        case DbType.UInt32:
                        case DbType.UInt64:
                            return SqlDataType.Number;
                        case DbType.Boolean:
                            return SqlDataType.Boolean;
                        case DbType.Date:
                        case DbType.DateTime:
                        case DbType.DateTime2:
                        case DbType.DateTimeOffset:
                        case DbType.Time:
                            return SqlDataType.Date;
                        default:
                            throw new NotSupportedException("DbType " + DbType.ToString() + " is currently not supported.");
                    }
                }
            }
        }
    }
}
