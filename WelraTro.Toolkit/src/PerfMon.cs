using System;
using System.Collections.Generic;
using System.Text;

#nullable enable

namespace WelraTro.Toolkit
{
    /// <summary>
    /// PerfMon provides an encapsulation of a stopwatch
    /// that can be used to measure the time used to execute
    /// parts of code and methods.
    /// </summary>
    /// <example><code>
    /// PerfMon clockIt = new PerfMon() ;
    /// clockIt.Start() ;
    ///    Operation which pauses execution..
    ///    clockIt.CheckPoint("After operation")
    ///    More operations...
    /// clockIt.Stop().LogInfo() ;
    /// </code></example>
    /// <remarks>
    /// <para><b>My overall design concern is that this is intended to span all levels
    /// of the system.</b> Eg: code in <i>Application</i> assemblies, <i>DataAccess</i>
    /// assemblies, and <i>Facility</i> assemblies should all use PerfMon as long as it 
    /// is mature to measure performance.</para>
    /// <para>The sequence of execution should be as follows:
    /// <list type="number">
    /// <item><description>Start a session by calling <see cref="PerfMon.StartNew"/> or instantiating a new PerfMon().Start() method.</description></item>
    /// <item><description>Instrument the remainder of the code with checkpoint statements.</description></item>
    /// <item><description>End the measurement session by calling <see cref="PerfMon.Stop()"/>.</description></item>
    /// <item><description>Display the session results via <see cref="PerfMon.ToString()"/>.</description></item>
    /// </list>
    /// <para>It is generally not safe to execute <see cref="PerfMon.Start()"/> after 
    /// checkpoints have been added because an implicit stop is executed when the 
    /// checkpoint are first calculated.</para>
    /// </para>
    /// </remarks>
    public sealed class PerfMon
    {
        /// <summary>
        /// Holds accumulated milliseconds, despite what the Ticks names suggest elsewhere.
        /// </summary>
        private long m_ticks; // elapsed millisecs
        /// <summary>
        /// Holds an Environment.TickCount value, which wraps about every 24.9 days. The subtraction
        /// in GetTicks stays correct across one wrap.
        /// </summary>
        private long m_start; // start of current potion

        private bool m_isRunning; // true if stopwatch counting
        /// <summary>
        /// Each value is the total elapsed time at the moment the checkpoint was taken, not the gap
        /// since the previous checkpoint.
        /// </summary>
        private List<KeyValuePair<string, TimeSpan>>? m_checkPoints; // key is check point name, value is cum elapsed time at creat

        /// <summary>
        /// Create a new PerfMon and automatically start the timer.
        /// </summary>
        /// <returns>PerfMon.</returns>
        public static PerfMon StartNew()
        {
            return new PerfMon(true);
        }

        /// <summary>
        /// Constructs a new perfmon instance.
        /// </summary>
        public PerfMon() : this(false)
        {
        }

        /// <summary>
        /// Constructs a new perfmon instance.
        /// </summary>
        /// <param name="autoStart">Automatically starts the PerfMon timer when constructed.</param>
        public PerfMon(bool autoStart)
        {
            if (autoStart)
            {
                Start();
            }
        }

        #region helpers

        private long GetTicks()
        {
            // While running, the accumulated time is the stored total plus the current run, e.g.
            // 500 ms stored plus 200 ms since Start gives 700.
            if (IsRunning)
                return m_ticks + (Environment.TickCount - m_start);
            return m_ticks;
        }

        #endregion

        /// <summary>
        /// Determines whether this instance of PerfMon is counting
        /// elapsed time.
        /// </summary>
        /// <value><c>true</c> if this instance is counting; otherwise, <c>false</c>.</value>
        public bool IsRunning => m_isRunning;

        /// <summary>
        /// Gets elapsed time since the last time PerfMon stopped (i.e. the
        /// last time the <see cref="Stop"/> method was called). If PerfMon
        /// is still running, the current time is used.
        /// </summary>
        public TimeSpan Elapsed => TimeSpan.FromTicks(GetTicks() * TimeSpan.TicksPerMillisecond);

        /// <summary>
        /// Gets number of elapsed milliseconds since the last time
        /// PerfMon stopped (i.e. the last time the <see cref="Stop"/>
        /// method was called). If PerfMon is still running, the
        /// current time is used.
        /// </summary>
        public long ElapsedMilliseconds => GetTicks();

        /// <summary>
        /// Gets number of milliseconds since the last time
        /// PerfMon stopped (i.e. the last time the <see cref="Stop"/>
        /// method was called). If PerfMon is still running, the
        /// current time is used.
        /// </summary>
        /// <value>The milliseconds.</value>
        public long ElapsedTicks => GetTicks();

        /// <summary>
        /// Resets the stopwatch timer to zero.
        /// </summary>
        /// <remarks>
        /// This method zero's all counters and stops the stopwatch.
        /// </remarks>
        public void Reset()
        {
            m_ticks = m_start = 0;
            m_checkPoints = null;

            m_isRunning = false;
        }

        /// <summary>
        /// Resets and starts the stopwatch timer.
        /// </summary>
        /// <remarks>
        /// This method zero's all counters and starts the timer to
        /// measure a new block of time.
        /// </remarks>
        public void Restart()
        {
            Reset();
            Start();
        }

        /// <summary>
        /// Starts the stopwatch timer.
        /// </summary>
        public void Start()
        {
            // Start does not check whether the timer is already running. Calling it again drops
            // the time of the current run, because m_start is overwritten and nothing is added to
            // m_ticks first.
            m_isRunning = true;
            m_start = Environment.TickCount;
        }

        /// <summary>
        /// Stops the stopwatch timer.
        /// </summary>
        /// <remarks>
        /// Does nothing if timer was not previously running. If
        /// called while the timer is running, the method continues
        /// to accumulate ticks.
        /// </remarks>
        public void Stop()
        {
            // Stop can be called more than once. When not running, GetTicks returns m_ticks
            // unchanged.
            m_ticks = GetTicks();
            m_isRunning = false;
        }

        /// <summary>
        /// Creates intermediate check points so that the elapsed time since
        /// various milestones can be monitored.
        /// </summary>
        /// <remarks>
        /// Clients can use <see cref="CheckPoint()"/> to create internal chunks
        /// of tracked time.<para>
        /// This method does nothing if the stopwatch is not running.</para>
        /// <para>The checkpoints are stored internally, so memory is used when
        /// they are generated. This should be negligible.</para></remarks>
        public void CheckPoint()
        {
            CheckPoint(null);
        }

        /// <summary>
        /// Creates intermediate check points so that the elapsed time since
        /// various milestones can be monitored.
        /// </summary>
        /// <remarks>
        /// Clients can use <see cref="CheckPoint(string)"/> to create internal chunks
        /// of tracked time. Checkpoints are numbered automatically.<para>
        /// This method does nothing if the stopwatch is not running.</para>
        /// <para>The checkpoints are stored internally, so memory is used when
        /// they are generated. This should be negligible.</para></remarks>
        /// <param name="msg">The custom message.</param>
        public void CheckPoint(string? msg)
        {
            if (IsRunning)
            {
                m_checkPoints ??= new List<KeyValuePair<string, TimeSpan>>(4);
                // A null name is stored and replaced by "Checkpoint" when printed.
                m_checkPoints.Add(new KeyValuePair<string, TimeSpan>(msg!, Elapsed));
            }
        }

        /// <summary>
        /// Returns a string representation of the current elapsed time.
        /// </summary>
        /// <returns>A string representation of the elapsed time.</returns>
        public override string ToString()
        {
            return ToString(true);
        }

        /// <summary>
        /// Returns a string representation of the current elapsed time.
        /// </summary>
        /// <param name="verbose">Whether to include checkpoints in string.</param>
        /// <returns>A string representation of the elapsed time.</returns>
        public string ToString(bool verbose)
        {
            var s = new StringBuilder(StringUtils.ToString(Elapsed));

            if (verbose && m_checkPoints is not null && m_checkPoints.Count > 0)
            {
                s.AppendLine().Append("Checkpoints: ");

                // track checkpoint timing by initializing against start of the process
                var last = m_checkPoints[0].Value;

                for (var i = 0; i < m_checkPoints.Count; i++)
                {
                    var checkpoint = m_checkPoints[i];

                    s.AppendLine().AppendFormat("   {0}. {1} at {2} (+{3})", i + 1, checkpoint.Key ?? "Checkpoint",
                        StringUtils.ToString(checkpoint.Value), StringUtils.ToString(checkpoint.Value - last));

                    last = checkpoint.Value;
                }
            }

            return s.ToString();
        }

        /// <summary>
        /// Writes the elapsed time out to the error log.
        /// </summary>
        public void LogInfo()
        {
            // A null msg concatenates as empty, so the log line starts with a space.
            LogInfo(null!);
        }

        /// <summary>
        /// Writes the elapsed time out to the error log.
        /// </summary>
        public void LogInfo(string? msg)
        {
            // Both lines are written when the switch is Verbose. At Info only the short line is
            // written, and the checkpoints are left out.
            Logger.Performance.LogInfo(() => msg + " " + this.ToString(false));
            Logger.Performance.LogVerbose(() => msg + " " + this.ToString(true));
        }

        /// <summary>
        /// Writes the verbose elapsed time out to the default verbose trace listener.
        /// </summary>
        public string? LogVerbose()
        {
            return LogVerbose(null!);
        }

        /// <summary>
        /// Writes the verbose elapsed time out to the default verbose trace listener.
        /// </summary>
        public string? LogVerbose(string? msg)
        {
            return Logger.Performance.LogVerbose(() => msg + " " + this.ToString(true));
        }
    }
}
