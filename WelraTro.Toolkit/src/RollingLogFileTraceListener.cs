using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using System.Linq;

namespace WelraTro.Toolkit {
  /// <summary>
  /// Simulate a rolling file log with correct file size.
  /// </summary>
  public class RollingLogFileTraceListener : TraceListener {
    /// <summary>
    /// Initialises a new instance of the <see cref="RollingLogFileTraceListener"/> class
    /// </summary>
    public RollingLogFileTraceListener()
      : this("Logs") {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="RollingLogFileTraceListener"/> class with the specified initialization data.
    /// </summary>
    /// <param name="initializeData">log directory</param>
    /// <exception cref="ArgumentNullException"><paramref name="initializeData"/> is null.</exception>
    public RollingLogFileTraceListener(string initializeData) {
      // A relative directory is resolved against the entry assembly's folder on the first write.
      if (initializeData == null) throw new ArgumentNullException("initializeData");
      this.LogsPath = initializeData;
    }

    private string LogsPath { get; set; }

    private StreamWriter Writer { get; set; }

    /// <summary>
    /// Starts at default(DateTime), so the first write always opens a file.
    /// </summary>
    private DateTime CurrentDate { get; set; }

    /// <summary>
    /// Closes the Writer so that it no longer receives tracing or debugging output.
    /// </summary>
    public override void Close() {
      if (this.Writer != null) {
        this.Writer.Flush();
        this.Writer.Close();
        this.Writer = null;
      }
    }

    /// <summary>
    /// Flushes the output buffer for the underlying stream or writer.
    /// </summary>
    public override void Flush() {
      if (this.Writer != null) {
        this.Writer.Flush();
      }
    }

    /// <summary>
    /// Writes a message to the listener you create when you implement the <see cref="T:System.Diagnostics.TraceListener"/> class.
    /// </summary>
    /// <param name="message">A message to write.</param>
    public override void Write(string message) {
      this.DoWrite(message, null, false);
    }

    /// <summary>
    /// Writes a category name and the value of the object's <see cref="M:System.Object.ToString"/> method to the listener you create when you implement the <see cref="T:System.Diagnostics.TraceListener"/> class.
    /// </summary>
    /// <param name="o">An <see cref="T:System.Object"/> whose fully qualified class name you want to write.</param>
    /// <param name="category">A category name used to organize the output.</param>
    public override void Write(object o, string category) {
      // A null o throws here.
      this.DoWrite(o.ToString(), category, false);
    }

    /// <summary>
    /// Writes a category name and a message to the listener you create when you implement the <see cref="T:System.Diagnostics.TraceListener"/> class.
    /// </summary>
    /// <param name="message">A message to write.</param>
    /// <param name="category">A category name used to organize the output.</param>
    public override void Write(string message, string category) {
      this.DoWrite(message, category, false);
    }

    /// <summary>
    /// Writes a message to the listener you create when you implement the <see cref="T:System.Diagnostics.TraceListener"/> class, followed by a line terminator. The default line terminator is a carriage return followed by a line feed (\r\n).
    /// </summary>
    /// <param name="message">A message to write.</param>
    public override void WriteLine(string message) {
      this.DoWrite(message, null, true);
    }

    /// <summary>
    /// Writes a category name and the value of the object's <see cref="M:System.Object.ToString"/> method to the listener you create when you implement the <see cref="T:System.Diagnostics.TraceListener"/> class, followed by a line terminator. The default line terminator is a carriage return followed by a line feed (\r\n).
    /// </summary>
    /// <param name="o">An <see cref="T:System.Object"/> whose fully qualified class name you want to write. </param>
    /// <param name="category">A category name used to organize the output.</param>
    public override void WriteLine(object o, string category) {
      this.DoWrite(o.ToString(), category, true);
    }

    /// <summary>
    /// Writes a category name and a message to the listener you create when you implement the <see cref="T:System.Diagnostics.TraceListener"/> class, followed by a line terminator. The default line terminator is a carriage return followed by a line feed (\r\n).
    /// </summary>
    /// <param name="message">A message to write. </param>
    /// <param name="category">A category name used to organize the output.</param>
    public override void WriteLine(string message, string category) {
      this.DoWrite(message, category, true);
    }

    protected override void Dispose(bool disposing) {
      if (disposing) {
        this.Close();
      }
      base.Dispose(disposing);
    }

    private void DoWrite(string message, string category, bool newLine) {
      // Rolling before every write makes messages after midnight go to the new day's file.
      this.RollFile();
      if (this.Writer != null) {
        this.Writer.Write(TraceHelper.BuildMessage(this, message, category, this.NeedIndent, newLine));
        // The line after a newline gets indented by BuildMessage.
        if (newLine) this.NeedIndent = true;
      }
    }

    private void RollFile() {
      // Local date, one file per day.
      var date = DateTime.Now.Date;
      if (date != this.CurrentDate) {
        this.Close();
        string logsPath;
        if (Path.IsPathRooted(this.LogsPath)) logsPath = this.LogsPath;
        else {
          string dir;
          var dll = Assembly.GetEntryAssembly();
          // Without an entry assembly, the AppDomain "DataDirectory" setting is used as the base.
          if (dll == null) dir = AppDomain.CurrentDomain.GetData("DataDirectory").ToString();
          else dir = AssemblyUtils.GetAssemblyPath(dll);
          logsPath = Path.Combine(dir, this.LogsPath);
        }
        if (!Directory.Exists(logsPath)) {
          // Failure here is only logged. Opening the file below then fails and is logged as well.
          try {
            Directory.CreateDirectory(logsPath);
          } catch (Exception ex) {
            EventLogger.LogError(string.Format("Error creating log directory: {0}\n\n{1}", logsPath, ex), 1, null);
          }
        }
        var attempts = 0;
        var seq = String.Empty;
        // Files are named by day, e.g. <day>.log, then <day>_1.log, <day>_2.log, and so on.
        var fileName = Path.Combine(logsPath, (date).ToString("yyyy-MM-dd"));
        Exception lastException = null;
        // At most 100 names are tried. Each failure moves to the next suffix.
        while (attempts++ < 100) {
          try {
            // Append with shared read/write lets other processes use the same file. A file locked
            // elsewhere moves on to the next suffix.
            this.Writer = new StreamWriter(new FileStream(fileName + seq + ".log", FileMode.Append, FileAccess.Write, FileShare.ReadWrite));
          } catch (Exception ex) {
            lastException = ex;
            seq = "_" + attempts;
            continue;
          }
          break;
        }
        // When every attempt fails, Writer stays null and writes are dropped until the date
        // changes.
        if (this.Writer == null) {
          EventLogger.LogError(string.Format("Error creating log file: {0}{1}.log\n\n{2}", fileName, seq, lastException), 1, null);
        }
        // Set even on failure, so opening is not retried on every write.
        this.CurrentDate = date;
      }
    }
  }
}
