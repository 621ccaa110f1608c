using System;
using System.Collections.Generic;
using System.Linq;

namespace WelraTro.Toolkit
{
    /// <summary>
    /// Maps an object to row and column values in a matrix.
    /// </summary>
    public class MatrixMapping<T>
        where T : class, new()
    {
        /// <summary>
        /// Outer key is the row, inner key the column; rows are created on first use and never
        /// removed.
        /// </summary>
        private readonly AutoGrowDictionary<int, AutoGrowDictionary<int, T>> _dict = new AutoGrowDictionary<int, AutoGrowDictionary<int, T>>();

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear() => _dict.Clear();

        /// <summary>
        /// Gets the items.
        /// </summary>
        /// <value>
        /// The items.
        /// </value>
        public IEnumerable<T> Items
        {
            get
            {
                // Flattens every row's cells; order follows dictionary enumeration, not row or
                // column order.
                return _dict
                    .SelectMany((keyOuter) => keyOuter.Value)
                    .Select((keyInner) => keyInner.Value);
            }
        }

        /// <summary>
        /// Finds the specified row.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="col">The column.</param>
        /// <returns></returns>
        public T Find(int row, int col)
        {
            var dict = _dict.Find(row);
            // A missing row returns null without creating it, unlike FindOrAdd.
            if (dict == null) return null;
            return dict.Find(col);
        }

        /// <summary>
        /// Finds or adds the specified row.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="col">The column.</param>
        /// <param name="entry">The entry.</param>
        /// <returns></returns>
        public T FindOrAdd(int row, int col, T entry)
        {
            // Creates an empty row dictionary on demand, then the cell; a null entry yields a new
            // T.
            return _dict.FindOrAdd(row).FindOrAdd(col, entry);
        }

        /// <summary>
        /// Finds or adds the specified row.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="col">The column.</param>
        /// <param name="factory">The factory.</param>
        /// <returns></returns>
        public T FindOrAdd(int row, int col, Func<T> factory)
        {
            return _dict.FindOrAdd(row).FindOrAdd(col, factory);
        }
    }
}
