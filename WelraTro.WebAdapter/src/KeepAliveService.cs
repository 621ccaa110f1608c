/*
 * Keeps an authenticated session alive by calling KeepAlive on a one-shot timer that is re-armed
 * only after each ping finishes, so pings never overlap. Restart arms or stops the timer, and
 * Dispose clears the service so that later pings stop re-arming. All three methods share one lock.
 */
using System.Threading;

namespace WelraTro.WebAdapter
{
    internal class KeepAliveService
    {
        private ReportDesignerService _designerService;

        public KeepAliveService(ReportDesignerService designerService)
        {
            _designerService = designerService;
        }

        private Timer _keepAliveTimer;
        private readonly object _timerLock = new();
        /// <summary>
        /// Interval is in seconds: for example, 30 becomes a 30000 ms due time.
        /// </summary>
        private int _recommendedPingInterval = 0;

        internal void Restart(bool isAuthenticated, int recommendedPingInterval = 0)
        {
            lock (_timerLock)
            {
                _recommendedPingInterval = recommendedPingInterval;

                if (!isAuthenticated)
                {
                    // Stopping sets the due time to Infinite but keeps the timer so a later
                    // Restart can re-arm it.
                    _keepAliveTimer?.Change(Timeout.Infinite, Timeout.Infinite);
                }
                else if (_keepAliveTimer == null && _recommendedPingInterval > 0)
                {
                    // An Infinite period makes the timer fire once; KeepAlivePing schedules the
                    // next tick.
                    _keepAliveTimer = new(KeepAlivePing, null, recommendedPingInterval * 1000, Timeout.Infinite);
                }
                else if (_keepAliveTimer != null && _recommendedPingInterval > 0)
                {
                    _keepAliveTimer.Change(recommendedPingInterval * 1000, Timeout.Infinite);
                }
            }
        }

        internal void Dispose()
        {
            lock (_timerLock)
            {
                _recommendedPingInterval = 0;
                _designerService = null;
                _keepAliveTimer?.Dispose();
            }
        }

        private void KeepAlivePing(object o)
        {
            lock (_timerLock)
            {
                try
                {
                    _designerService?.KeepAlive();
                }
                catch { }
                finally
                {
                    // After Dispose the service is null, so the disposed timer is never re-armed.
                    if (_designerService != null && _recommendedPingInterval > 0)
                    {
                        _keepAliveTimer.Change(_recommendedPingInterval * 1000, Timeout.Infinite);
                    }
                }
            }
        }
    }
}
