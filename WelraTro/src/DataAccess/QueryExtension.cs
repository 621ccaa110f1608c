/*
 * Pages a query and projects the total row count next to each row, so one query returns both the
 * page and the count.
 */
using System.Linq;
using System.Linq.Expressions;

namespace WelraTro.DataAccess
{
    public static class QueryExtension
    {
        public static (T[] Page, int TotalCount) GetPage<T>(this IQueryable<T> query, int page, int pageSize)
        {
            // Pages start at 1. For example, page 3 with pageSize 20 skips 40 rows and takes up to
            // 20.
            var result = query
                .Select(x => new
                {
                    rows = x,
                    totalCount = query.Count()
                })
                .Skip((page - 1) * pageSize)
                .Take(pageSize)
                .ToArray();
            var records = result.Select(x => x.rows).ToArray();
            // An empty page, including one past the end, reports a total of 0.
            var totalCount = result.FirstOrDefault()?.totalCount ?? 0;
            return (records, totalCount);
        }
    }
}
