/*
 * Logs exceptions with custom data and a single tag, and splits aggregate exceptions so that each
 * inner exception is logged on its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace WelraTro.Logging
{
    public static class ExceptionLogExtensions
    {
        public static void LogException(this IExceptionLogService logService, Exception exception,
            string name, object value, string tag)
        {
            // A null value is logged as a null string under the given name.
            var valueString = value?.ToString();
            var dict = new Dictionary<string, string>()
            {
                {name, valueString}
            };
            LogException(logService, exception, dict, tag);
        }

        public static void LogException(this IExceptionLogService logService, Exception exception,
            IDictionary userCustomData, string tag)
        {
            // Each inner exception is logged with the same data and tag, recursing into nested
            // aggregates; the aggregate itself is never logged, and one with no inner exceptions
            // logs nothing.
            if (exception is AggregateException aggregateException)
            {
                foreach (var innerException in aggregateException.InnerExceptions)
                {
                    LogException(logService, innerException, userCustomData, tag);
                }

                return;
            }

            logService.Log(exception, userCustomData, new[] {tag});
        }
    }
}
