/*
 * Typed collection of select columns that adds lookup and replacement by column alias on top of
 * positional access.
 */
using System;

namespace WelraTro.Toolkit.Data
{
    [Serializable]
    public class SelectColumnCollection : SQLOMCollection<SelectColumn>
    {
        /// <summary>
        /// Конструктор пустой коллекции выбираемых полей
        /// </summary>
        public SelectColumnCollection()
        {
        }

        /// <summary>
        /// Создает коллекцию на основе существующей.
        /// </summary>
        /// <param name="coll">Исходная коллекция</param>
        internal SelectColumnCollection(SelectColumnCollection coll)
        {
            AddRange(coll);
        }

        /// <summary>
        /// Collection indexer
        /// </summary>
        public SelectColumn this[string aliasName]
        {
            get
            {
                // Linear scan using exact, case-sensitive string equality; the first match wins
                // when aliases repeat, and null is returned when none match.
                foreach (SelectColumn c in this)
                {
                    if (c.ColumnAlias == aliasName) return c;
                }
                return null;
            }
            set
            {
                // The setter replaces only the first column whose alias matches and does nothing
                // when no alias matches; it never appends.
                for (int i = 0; i < Count; i++)
                {
                    if (this[i].ColumnAlias == aliasName)
                    {
                        this[i] = value;
                        return;
                    }
                }
            }
        }
    }
}
