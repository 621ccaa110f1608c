/*
 * OnDoWork records the thread that runs the DoWork handlers, so Abort can abort it from another
 * thread, and it clears the thread once they end.
 */
namespace WelraTro.Toolkit.Threading
{
    using System.ComponentModel;
    using System.Threading;

    /// <summary>
    /// A BackgroundWorker whose running work can be aborted; aborted work completes as cancelled.
    /// </summary>
    public class ExtendedBackgroundWorker : BackgroundWorker
    {
        Thread m_thread;

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            m_thread = Thread.CurrentThread;
            try
            {
                base.OnDoWork(e);
            }
            catch (ThreadAbortException)
            {
                e.Cancel = true;
                // Without ResetAbort the exception would be rethrown past this catch. With it,
                // BackgroundWorker finishes normally and sees e.Cancel set.
                Thread.ResetAbort();
            }
            finally
            {
                m_thread = null;
            }
        }

        public void Abort()
        {
            var thread = m_thread;
            if (thread != null)
                thread.Abort();
        }
    }
}
