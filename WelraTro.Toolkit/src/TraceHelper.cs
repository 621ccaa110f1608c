/*
 * Formats trace output for listeners such as RollingLogFileTraceListener. BuildMessage prefixes
 * the message with indent, time, thread id and category, following the listener's
 * TraceOutputOptions.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;

namespace WelraTro.Toolkit {
  public static class TraceHelper {
    public static void BuildAttributes(TraceListener listener, string initializeData) {
      if (!String.IsNullOrEmpty(initializeData))
        foreach (var item in NameValueItem<string>.Create(initializeData, ';', '='))
          listener.Attributes.Add(item.Name, item.Value);
    }

    public static string BuildMessage(TraceListener listener, string message, string category, bool indent, bool newLine) {
      var buffer = new StringBuilder();
      var date = DateTime.Now;
      // The indent width is IndentSize times IndentLevel, so 4 × 2 gives 8 spaces.
      if (indent) buffer.Append(new string(' ', listener.IndentSize * listener.IndentLevel));
      // With both DateTime and Timestamp set, the full date plus milliseconds is written, while
      // Timestamp alone writes only the time plus milliseconds. DateTime.Now is read once so that
      // all parts agree.
      if (listener.TraceOutputOptions.HasFlag(TraceOptions.DateTime)) {
        if (listener.TraceOutputOptions.HasFlag(TraceOptions.Timestamp))
          buffer.AppendFormat("({0}.{1:000}) ", date.ToString("yyyy-MM-dd HH:mm ss"), date.Millisecond);
        else
          buffer.AppendFormat("({0}) ", date.ToString("yyyy-MM-dd HH:mm:ss"));
      } else if (listener.TraceOutputOptions.HasFlag(TraceOptions.Timestamp))
        buffer.AppendFormat("({0}.{1:000}) ", date.ToString("HH:mm ss"), date.Millisecond);
      if (listener.TraceOutputOptions.HasFlag(TraceOptions.ThreadId)) buffer.AppendFormat("(Thread {0}) ", Thread.CurrentThread.ManagedThreadId);
      if (category != null) buffer.Append(category).Append(": ");
      buffer.Append(message);
      if (newLine) buffer.AppendLine();
      return buffer.ToString();
    }
  }
}
