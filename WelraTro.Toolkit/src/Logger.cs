using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

#nullable enable

namespace WelraTro.Toolkit
{
    /// <summary>
    /// Perform network or file based logging.
    /// </summary>
    public class Logger : ILogger
    {
        /// <summary>
        /// Creates a new <see cref="Logger" /> instance for a particular application.
        /// </summary>
        public Logger(TraceSwitch sw) : this(sw, null) { }

        /// <summary>
        /// Creates a new <see cref="Logger" /> instance for a particular application.
        /// </summary>
        public Logger(TraceSwitch sw, string? defaultCategory)
        {
            _switch = sw;
            _defaultCategory = defaultCategory;
        }

        /// <summary>
        /// Hides the constructor for extended types.
        /// </summary>
        protected Logger()
        {
        }

        /// <summary>
        /// Indentation follows the global Trace settings, not any per-logger state.
        /// </summary>
        private static int IndentSize => Trace.IndentSize;
        private static int IndentLevel => Trace.IndentLevel;

        /// <summary>
        /// Gets or sets a callback to be used when an exception he logged to share additional metadata.
        /// </summary>
        public static Action<Exception>? ExceptionMetaDataCallback { get; set; }

        /// <summary>
        /// Gets or sets a function to be which will provide scope level properties to be included in all log messages.
        /// </summary>
        public static Func<System.Collections.Generic.Dictionary<string, object>>? GetLoggingScope { get; set; }

        /// <summary>
        /// Gets a general purpose logger object. The Global.TraceLogFile and Global.TraceOn are used to filter log messages.
        /// </summary>
        public static readonly TraceSwitch GlobalSwitch = new TraceSwitch("Global", "Global application logging switch.");
        /// <summary>
        /// These switch names must match the entries in the configuration's switch section, or the
        /// level stays Off.
        /// </summary>
        public static readonly TraceSwitch RqlSwitch = new TraceSwitch("Rql", "RQL logging switch.");
        public static readonly TraceSwitch SqlSwitch = new TraceSwitch("Sql", "SQL logging switch.");
        public static readonly TraceSwitch PerfSwitch = new TraceSwitch("Performance", "Performance logging switch.");

        private static readonly Logger SGlobalLogger = new Logger(GlobalSwitch);
        private static ILogger? _globalLogger;
        private static readonly Logger SRqlLogger = new Logger(RqlSwitch);
        private static readonly Logger SSqlLogger = new Logger(SqlSwitch);
        private static readonly Logger SPerfLogger = new Logger(PerfSwitch);
        private readonly TraceSwitch _switch;
        /// <summary>
        /// These frames are skipped when finding the caller, so logging helpers and wrappers do not
        /// show up as the category. Matching is by prefix on the full type name.
        /// </summary>
        private static readonly string[] SSkipTypes = new[] { typeof(Logger).FullName, typeof(PerfMon).FullName, typeof(LoggerExtensions).FullName, "WelraTro.Reporting.Report.Services.ServiceBase", "WelraTro.Logging.TraceLogProvider", "WelraTro.Logging.AggregationLogger", "System.Runtime.CompilerServices" };
        private string? _defaultCategory;

        /// <summary>
        /// Creates a new trace switch for the CURRENT ASSEMBLY to be added to common config sections with only a "level" value defined.
        /// e.g.
        /// <Global level="Verbose"/>
        /// </summary>
        public static Logger CreateAssemblyLogger()
        {
            // GetCallingAssembly gives the assembly of the method that called this one, so the
            // call must not be wrapped in a shared helper. The simple assembly name becomes the
            // switch and config section name.
            var sectionName = Assembly.GetCallingAssembly().GetName().Name;
            return new Logger(new TraceSwitch(sectionName, sectionName + " logging switch."));
        }

        /// <summary>
        /// Gets a trace switch associated with the current log.
        /// </summary>
        public TraceSwitch Switch => _switch;

        /// <summary>
        /// Gets whether the particular trace switch is on or off.
        /// </summary>
        public bool TraceOn => _switch.Level != TraceLevel.Off;

        /// <summary>
        /// Gets whether the particular trace switch errors are on or off.
        /// </summary>
        public bool TraceError => _switch.TraceError;

        /// <summary>
        /// Gets whether the particular trace switch warnings are on or off.
        /// </summary>
        public bool TraceWarning => _switch.TraceWarning;

        /// <summary>
        /// Gets whether the particular trace switch infos are on or off.
        /// </summary>
        public bool TraceInfo => _switch.TraceInfo;

        /// <summary>
        /// Gets whether the particular trace switch verboses are on or off.
        /// </summary>
        public bool TraceVerbose => _switch.TraceVerbose;

        /// <summary>
        /// Gets or sets the global default logger used throughout the app, shared assemblies, etc.
        /// </summary>
        public static ILogger Global
        {
            // A replacement logger set through the setter takes priority. Setting null restores
            // the built-in global logger.
            get => _globalLogger ?? SGlobalLogger;

            set => _globalLogger = value;
        }

        /// <summary>
        /// Gets the category used to log all RQL statements.
        /// </summary>
        public static Logger Rql => SRqlLogger;

        /// <summary>
        /// Gets the category used to log all SQL statements.
        /// </summary>
        public static Logger Sql => SSqlLogger;

        /// <summary>
        /// Gets the category used to log performance.
        /// </summary>
        public static Logger Performance => SPerfLogger;

        /// <summary>
        /// Gets or sets the default log category used for the current instance.
        /// </summary>
        public string? DefaultCategory
        {
            get => _defaultCategory;
            set => _defaultCategory = value;
        }

        /// <summary>
        /// The current indentation the writes to the log are indented. Only used by Indent and Unindent.
        /// </summary>
        public static string IndentString => new string(' ', IndentSize * IndentLevel);

        /// <summary>
        /// Writes to the log that the caller has entered a method.
        /// </summary>
        public string LogEnter()
        {
            return LogVerbose("Entered.");
        }

        /// <summary>
        /// Writes to the log that the caller has exited a method.
        /// </summary>
        public string LogExit()
        {
            return LogVerbose("Exited.");
        }

        /// <summary>
        /// Writes verbose information to the log.
        /// </summary>
        public string LogVerbose(string txt, params object[] propertyValues)
        {
            return this.WriteLog(TraceLevel.Verbose, txt, propertyValues);
        }

        /// <summary>
        /// Writes verbose information to the log. The function is only evaluated if required.
        /// </summary>
        public string? LogVerbose(Func<string?> txtFactory, params object[] propertyValues)
        {
            return this.WriteLog(TraceLevel.Verbose, txtFactory, propertyValues);
        }

        /// <summary>
        /// Writes verbose information to the log. The timer is only evaluated if required.
        /// </summary>
        public string LogVerbose(Stopwatch sw)
        {
            return this.WriteLog(TraceLevel.Verbose, () => StringUtils.ToString(sw));
        }

        /// <summary>
        /// Writes informational message to the log.
        /// </summary>
        public string LogInfo(string txt, params object[] propertyValues)
        {
            return this.WriteLog(TraceLevel.Info, txt, propertyValues);
        }

        /// <summary>
        /// Writes informational message to the log. The function is only evaluated if required.
        /// </summary>
        public string? LogInfo(Func<string?> txtFactory, params object[] propertyValues)
        {
            return this.WriteLog(TraceLevel.Info, txtFactory, propertyValues);
        }

        /// <summary>
        /// Writes informational message to the log. The timer is only evaluated if required.
        /// </summary>
        public string LogInfo(Stopwatch sw)
        {
            return this.WriteLog(TraceLevel.Info, () => StringUtils.ToString(sw));
        }

        /// <summary>
        /// Writes a warning to the log.
        /// </summary>
        public string LogWarning(string txt, params object[] propertyValues)
        {
            return this.WriteLog(TraceLevel.Warning, txt, propertyValues);
        }

        /// <summary>
        /// Writes a warning to the log.
        /// </summary>
        public string? LogWarning(Func<string> txtFactory, params object[] propertyValues)
        {
            return WriteLog(TraceLevel.Warning, txtFactory, propertyValues);
        }

        /// <summary>
        /// Writes a warning and exception to the log.
        /// </summary>
        public Exception LogWarning(string txt, Exception ex, params object[] propertyValues)
        {
            // A message is formatted even when the level is disabled, because the returned
            // exception carries it.
            if (propertyValues.Any())
            {
                txt = FormatPropertyString(txt, propertyValues);
            }
            // The original exception is wrapped, so the caller gets the new exception back, not
            // ex.
            return WriteLog(TraceLevel.Warning, new Exception(txt, ex));
        }

        /// <summary>
        /// Writes a warning and exception to the log.
        /// </summary>
        public Exception LogWarning(Exception ex)
        {
            return WriteLog(TraceLevel.Warning, ex);
        }

        /// <summary>
        /// Writes an error to the log.
        /// </summary>
        public string LogError(string txt, params object[] propertyValues)
        {
            return WriteLog(TraceLevel.Error, txt, propertyValues);
        }

        /// <summary>
        /// Writes an error and exception to the log.
        /// </summary>
        public Exception LogError(string txt, Exception ex, params object[] propertyValues)
        {
            if (propertyValues.Any())
            {
                txt = FormatPropertyString(txt, propertyValues);
            }
            return WriteLog(TraceLevel.Error, new Exception(txt, ex));
        }

        /// <summary>
        /// Writes an error and exception to the log.
        /// </summary>
        public Exception LogError(Exception ex)
        {
            return WriteLog(TraceLevel.Error, ex);
        }

        #region Helpers

        /// <summary>
        /// Gets the category written with each log entry.
        /// </summary>
        protected string EffectiveCategory
        {
            get
            {
                string name = _defaultCategory ?? GetCallingMethodName();

                return $"({_switch.DisplayName}) {name}{GetJobId()}";
            }
        }

        private string WriteLog(TraceLevel level, string txt, params object[] propertyValues)
        {
            // Formatting happens before the level check so the caller always gets the final text
            // back, even when nothing is written.
            if (propertyValues.Any())
            {
                txt = FormatPropertyString(txt, propertyValues);
            }

            // TraceLevel rises with verbosity (Off=0, Error=1 ... Verbose=4). A message is written
            // only when the switch level is at or above it.
            if (_switch.Level < level)
            {
                return txt;
            }

            WriteLog(txt, EffectiveCategory);
            return txt;
        }

        private string? WriteLog(TraceLevel level, Func<string?> txtFactory, params object[] propertyValues)
        {
            // Checked first so the factory and the formatting cost nothing when the level is off.
            // It then returns null instead of text.
            if (_switch.Level < level)
            {
                return null;
            }

            string txt = txtFactory()!;

            if (propertyValues.Any())
            {
                txt = FormatPropertyString(txt, propertyValues);
            }

            WriteLog(txt, EffectiveCategory);
            return txt;
        }

        private Exception WriteLog(TraceLevel level, Exception e)
        {
            if (_switch.Level < level)
            {
                return e;
            }

            WriteLog(e, EffectiveCategory);

            return e;
        }

        private static void WriteLog(string txt, string category)
        {
            Trace.WriteLine(txt, category);
        }

        private static void WriteLog(Exception e, string category)
        {
            // The callback runs before the write and only when the level allows logging. If it
            // throws, the log entry is not written.
            ExceptionMetaDataCallback?.Invoke(e);

            Trace.WriteLine(e, category);
        }

        /// <summary>
        /// Gets a jobId parameter if the current logger scope provides one.
        /// </summary>
        public static string GetJobId()
        {
            if (GetLoggingScope == null)
                return string.Empty;

            // The scope function is called on every write that reaches this point, and "JobId" is
            // matched with the dictionary's own key comparer.
            if (GetLoggingScope().TryGetValue("JobId", out object jobId))
                return $" [{jobId}]";

            return string.Empty;
        }

        /// <summary>
        /// Gets the name of the method the calls the log write function.
        /// </summary>
        public static string GetCallingMethodName(int skipFrames = 0)
        {
            MethodBase md = GetCallingMethod(skipFrames);

            if (md is not null)
            {
                // ReflectedType is null for global methods, which would throw here.
                return $"{md.ReflectedType.Name}::{md.Name}";
            }

            return "<unknown>::<unknown>";
        }

        public static MethodBase GetCallingMethod(int skipFrames = 0)
        {
            // get the stack trace information
            var stackTrace = new StackTrace();

            for (int i = 0; i < stackTrace.FrameCount; i++)
            {
                // Frame 0 is this method itself. Only skipped types and compiler-generated types
                // drop it, so it must be covered by SSkipTypes to be passed over.
                MethodBase md = stackTrace.GetFrame(i).GetMethod();

                // skip LogXX calls
                if (md.ReflectedType.Name.StartsWith("<"))
                    continue;

                // Hack for dynamic types
                if (SSkipTypes.Any(t => md.ReflectedType.FullName.StartsWith(t)))
                    continue;

                // skipFrames counts only the frames that survive filtering. skipFrames 1 returns
                // the caller's caller.
                if (skipFrames == 0)
                {
                    return md;
                }

                skipFrames--;
            }

            return null;
        }

        /// <summary>
        /// Replaces the placeholders of a template with the given property values.
        /// </summary>
        public string FormatPropertyString(string template, object[] propertyValues)
        {
            // Placeholders are filled by position, and the text inside braces is ignored. "{a} and
            // {b}" with values 1 and 2 gives "1 and 2".
            var result = new StringBuilder();

            int valueIndex = 0, copiedTo = 0;
            int open = 0;
            while ((open = template.IndexOf('{', open)) >= 0)
            {
                int close = template.IndexOf('}', open);
                // A brace with no closing brace after it stops the scan, and the rest of the
                // template is copied as is.
                if (close <= 0)
                {
                    break;
                }

                result.Append(template.Substring(copiedTo, open - copiedTo));
                copiedTo = open;

                // When values run out, the placeholder and everything after it are copied
                // unchanged.
                if (propertyValues.Length <= valueIndex)
                    break;

                // A null value gives an empty string. The invariant culture keeps numbers the same
                // whatever the locale.
                var value = Convert.ToString(propertyValues[valueIndex++], CultureInfo.InvariantCulture);

                result.Append(value);
                copiedTo = open = close + 1;
            }

            result.Append(template.Substring(copiedTo, template.Length - copiedTo));

            return result.ToString();
        }

        #endregion
    }
}
