/*
 * Turns a streaming result into a LookupResult by enumerating every row into an array.
 * CurrentPeriod is not carried over.
 */
using System.Linq;

namespace WelraTro.Reporting.Lookup
{
    public static class StreamingLookupResultExtensions
    {
        public static LookupResult ToLookupResult(this StreamingLookupResult streamingLookupResult)
        {
            return new LookupResult
            {
                Columns = streamingLookupResult.Columns.ToList(),
                IsPeriod = streamingLookupResult.IsPeriod,
                Rows = streamingLookupResult.Rows.Select(r => r.ToArray()).ToList()
            };
        }
    }
}
