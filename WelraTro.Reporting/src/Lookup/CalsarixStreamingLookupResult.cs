/*
 * Streams lookup rows from a Calsarix data reader instead of a stored list. Rows moves the reader
 * forward one record at a time and yields a lazy sequence of the current record's field values.
 * The reader is disposed once the loop ends. Without a reader, Rows falls back to the base class's
 * rows.
 */
using System.Collections.Generic;
using WelraTro.CALSARIX.Shared;

namespace WelraTro.Reporting.Lookup
{
    public class CalsarixStreamingLookupResult : StreamingLookupResult
    {
        private ICalsarixDataReader _calsarixDataReader;
        private readonly int _fieldCount;
        /// <summary>
        /// A column index shared by RowValues. Each row's values must be read before the next
        /// record is requested, because they are read from the reader's current position.
        /// </summary>
        private int _i;

        public override IEnumerable<IEnumerable<object>> Rows
        {
            get
            {
                if (_calsarixDataReader == null)
                {
                    foreach (var row in base.Rows)
                        yield return row;
                    yield break;
                }

                using (_calsarixDataReader)
                    while (_calsarixDataReader.Read())
                        yield return RowValues();
            }
        }

        public CalsarixStreamingLookupResult()
        {
        }

        public CalsarixStreamingLookupResult(ICalsarixDataReader calsarixDataReader, IEnumerable<LookupResultColumn> columns)
        {
            _calsarixDataReader = calsarixDataReader;
            // FieldCount is read once, so every row yields the same number of values.
            _fieldCount = calsarixDataReader.FieldCount;

            Columns = columns;
        }

        private IEnumerable<object> RowValues()
        {
            for (_i = 0; _i < _fieldCount;)
                yield return _calsarixDataReader[_i++];
        }

        public override void Dispose()
        {
            _calsarixDataReader?.Dispose();
            _calsarixDataReader = null;
        }
    }
}
