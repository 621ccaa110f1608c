/*
 * Extension overloads for Logger. The format-string ones run string.Format and pass the finished
 * text to the matching Logger method. LogError wraps an exception in a TaggedException that
 * carries its message and tags.
 */
using System;
using System.Collections.Generic;
using WelraTro.Toolkit.Diagnostics;

#nullable enable

namespace WelraTro.Toolkit
{
    /// <summary>
    /// Allow tagged exceptions to be logged.
    /// </summary>
    public static class LoggerExtensions
    {
        public static Exception LogError(this Logger logger, Exception ex, IEnumerable<string> tags)
        {
            return logger.LogError(new TaggedException(ex.Message, ex, tags));
        }

        public static string? LogInfo(this Logger logger, string format, params object?[] args)
        {
            // string.Format runs before Logger checks its switch level, so the formatting cost is
            // paid even when Info messages are filtered out.
            return logger.LogInfo(string.Format(format, args));
        }

        public static string LogVerbose(this Logger logger, string format, params object[] args)
        {
            return logger.LogVerbose(string.Format(format, args));
        }

        public static string LogWarning(this Logger logger, string format, params object[] args)
        {
            return logger.LogWarning(string.Format(format, args));
        }

        public static Exception LogWarning(this Logger logger, string format, Exception ex, params object[] args)
        {
            return logger.LogWarning(string.Format(format, args), ex);
        }
    }
}
