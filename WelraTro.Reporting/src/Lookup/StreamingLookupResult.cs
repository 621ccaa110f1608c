/*
 * A lookup result whose rows are a lazy sequence of row-value sequences, kept with their columns
 * and period information. Subclasses override Rows and Dispose to stream from other sources.
 */
using System;
using System.Collections.Generic;

namespace WelraTro.Reporting.Lookup
{
    public class StreamingLookupResult : IDisposable
    {
        private IEnumerable<IEnumerable<object>> _rows;

        public IEnumerable<LookupResultColumn> Columns { get; set; }

        public virtual IEnumerable<IEnumerable<object>> Rows
        {
            get
            {
                // A null row list yields no rows instead of throwing.
                if (_rows == null)
                    yield break;

                foreach (var row in _rows)
                    yield return row;
            }
            set { _rows = value; }
        }

        public bool IsPeriod { get; set; }

        public object CurrentPeriod { get; set; }

        public StreamingLookupResult()
        {
        }

        public StreamingLookupResult(IEnumerable<IEnumerable<object>> rows)
        {
            _rows = rows;
        }

        public virtual void Dispose()
        {
        }
    }
}
