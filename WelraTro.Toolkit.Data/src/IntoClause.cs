using System;

namespace WelraTro.Toolkit.Data
{
    /// <summary>
    /// Target table for a select-into, with an optional table space.
    /// </summary>
    public class IntoClause : ICloneable
    {
        /// <summary>
        /// Table name.
        /// </summary>
        public string Table { get; private set; }

        /// <summary>
        /// Table space.
        /// </summary>
        public string TableSpace { get; private set; }

        /// <summary>
        /// Copies both parts from another clause; a null clause throws.
        /// </summary>
        public void Init(IntoClause clause)
        {
            Init(clause.TableSpace, clause.Table);
        }

        /// <summary>
        /// Initialize with table
        /// </summary>
        /// <param name="table">Table name</param>
        public void Init(string table)
        {
            // The table space is reset to null.
            Init(null, table);
        }

        /// <summary>
        /// Initialize with table space and table
        /// </summary>
        /// <param name="tableSpace">table space</param>
        /// <param name="table">Table name</param>
        public void Init(string tableSpace, string table)
        {
            TableSpace = tableSpace;
            Table = table;
        }

        /// <summary>
        /// The copy holds the same strings, and later Init calls on either object do not affect the
        /// other.
        /// </summary>
        public object Clone()
        {
            return new IntoClause { Table = Table, TableSpace = TableSpace };
        }
    }
}
