/*
 * Builds named Excel ranges on a thread-pool worker while callers keep adding cells. Add enqueues
 * an item under the queue lock and wakes the worker. The worker dequeues items one at a time and
 * grows one ExcelRange per range text in m_names. Reading Result asks the worker to stop, waits
 * until it has drained the queue, then returns the shared dictionary, so every Add must come
 * before Result.
 */
namespace WelraTro.Reporting.Report.Render
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;
    using WelraTro.Reporting.Report.Excel;
    using WelraTro.Reporting.Report.Instance;
    using WelraTro.Toolkit;

    public struct RangeTransformItem
    {
        public int Row;
        public int Column;
        public IndexedInfo[] Ranges;

        public RangeTransformItem(int row, int col, IndexedInfo[] ranges)
        {
            Row = row;
            Column = col;
            Ranges = ranges;
        }
    }

    sealed class RangeTransformQueue : Queue<RangeTransformItem>
    {
        public RangeTransformQueue() { }
    }

    public sealed class RangeBuilderCollection : Dictionary<string, ExcelRange>
    {
        public RangeBuilderCollection() { }
    }

    public sealed class NamedRangeTransformer
    {
        readonly RangeBuilderCollection m_names = new RangeBuilderCollection();
        readonly RangeTransformQueue m_q = new RangeTransformQueue();
        /// <summary>
        /// Set under the queue lock by Result; the worker stops only once this is set and the queue
        /// is empty.
        /// </summary>
        bool m_stopRequested;
        /// <summary>
        /// Signalled by the worker when its loop ends and never reset, so later reads of Result
        /// return at once.
        /// </summary>
        readonly ManualResetEvent m_completed = new ManualResetEvent(false);

        public NamedRangeTransformer()
        {
            if (!ThreadPool.QueueUserWorkItem(Transform))
                throw new InvalidOperationException("Unable to queue thread.");
        }

        public RangeBuilderCollection Result
        {
            get
            {
                lock (m_q)
                {
                    m_stopRequested = true;
                    Monitor.Pulse(m_q);
                }
                m_completed.WaitOne();
                return m_names;
            }
        }

        public void Add(RangeTransformItem item)
        {
            lock (m_q)
            {
                m_q.Enqueue(item);
                Monitor.Pulse(m_q);
            }
        }

        void Transform(Object state)
        {
            var sw = new Stopwatch();

            for (; ; )
            {
                RangeTransformItem? item;
                item = null;
                // This count is read without the lock, so it is checked again inside the lock
                // before dequeuing.
                if (m_q.Count > 0)
                {
                    lock (m_q)
                    {
                        if (m_q.Count > 0)
                            item = m_q.Dequeue();
                    }
                    if (item != null)
                    {
                        sw.Start();
                        // Runs outside the lock so Add is not blocked; until m_completed is set,
                        // m_names is touched only by this thread.
                        BuildRange(item.Value);
                        sw.Stop();
                    }
                }
                else
                {
                    lock (m_q)
                    {
                        // Checking the count and waiting under the same lock that Enqueue and
                        // Pulse use means a pulse cannot slip in between the check and the wait.
                        if (m_q.Count == 0)
                        {
                            if (m_stopRequested)
                                break;
                            Monitor.Wait(m_q);
                        }
                    }
                }
            }

            m_completed.Set();
            // The stopwatch adds up only the time spent in BuildRange, not the time spent waiting.
            Logger.Performance.LogVerbose("Calculating named ranges took " + StringUtils.ToString(sw));
        }

        void BuildRange(RangeTransformItem item)
        {
            var r = item.Row;
            var c = item.Column;

            foreach (var indexed in item.Ranges)
            {
                ExcelRange er;
                if (m_names.ContainsKey(indexed.Text))
                    er = m_names[indexed.Text];
                else
                {
                    er = new ExcelRange();
                    m_names.Add(indexed.Text, er);
                }
                // Example: an item at Row 5, Column 2 with an entry whose Column is 3 expands that
                // entry's range to take in row 5, column 5.
                er.Expand(r, c + indexed.Column);
            }
        }
    }
}
