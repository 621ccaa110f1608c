/*
 * Tracks background workers keyed by a caller-supplied state object, so an operation can later be
 * cancelled by that key. StartWorker registers and launches a worker, and the worker's completion
 * removes its own entry and then calls the caller's callback. CancelAsync aborts the tracked
 * worker and drops its entry. All access to the map happens under a lock on the map itself.
 */
using System.Collections.Generic;
using System.ComponentModel;
using WelraTro.Toolkit.Threading;

namespace WelraTro.WebAdapter
{
    class AsyncManager
    {
        readonly Dictionary<object, ExtendedBackgroundWorker> m_workerList = new();

        public void StartWorker(object userState, DoWorkEventHandler handler, RunWorkerCompletedEventHandler callback)
        {
            // userState is also the dictionary key, so it must not be null; here it would already
            // throw.
            Toolkit.Logger.Global.LogInfo("Starting Worker: " + userState.GetHashCode());
            var worker = new ExtendedBackgroundWorker();

            lock (m_workerList)
            {
                // A second start with the same key only replaces the tracked entry: the older
                // worker keeps running, and its completion will not remove the newer one because
                // of the identity check below.
                if (m_workerList.ContainsKey(userState))
                {
                    m_workerList.Remove(userState);
                }
                m_workerList.Add(userState, worker);
                worker.DoWork += handler;
                worker.WorkerSupportsCancellation = true;
                // Completion removes the key under the lock, only while it still maps to this
                // worker, and before the caller's callback runs.
                worker.RunWorkerCompleted += (sender, e) =>
                {
                    lock (m_workerList)
                    {
                        if (m_workerList.TryGetValue(userState, out var tracked) && tracked == worker)
                        {
                            Toolkit.Logger.Global.LogInfo("Removing Worker: " + userState.GetHashCode());
                            m_workerList.Remove(userState);
                        }
                    }
                    callback.Invoke(sender, e);
                };
                // The worker starts while the lock is still held, so a fast completion waits for
                // StartWorker to finish registering before it can remove the entry.
                worker.RunWorkerAsync();
            }
        }

        public void CancelAsync(object userState)
        {
            lock (m_workerList)
            {
                if (m_workerList.ContainsKey(userState))
                {
                    Toolkit.Logger.Global.LogInfo("Canceling Worker: " + userState.GetHashCode());
                    m_workerList[userState].Abort();
                    if (m_workerList.ContainsKey(userState))//We may have a delayed callback.
                    {
                        Toolkit.Logger.Global.LogInfo("Removing Worker: " + userState.GetHashCode());
                        m_workerList.Remove(userState);
                    }
                }
            }
        }
    }
}
