/*
 * Holds callers at a gate until an EscapeValve subscriber calls Open; with no subscriber the gate
 * opens immediately. Waiters share one event and a counter.
 */
namespace WelraTro.Toolkit.Threading
{
    using System;
    using System.Threading;

    public class EscapeValveEventArgs : EventArgs
    {
        private Action _callback;
        internal EscapeValveEventArgs(Action callback)
        {
            _callback = callback;
        }

        public void Open()
        {
            _callback();
        }
    }

    public class FloodGateLock
    {
        ManualResetEvent _event = new ManualResetEvent(false);
        int _counter;

        public event EscapeValveEventHandler EscapeValve;

        public void Enter()
        {
            // Only the caller raising the count from zero closes the gate and raises the event;
            // later callers just wait.
            if (Interlocked.Increment(ref _counter) == 1)
            {                
                // open on demand
                _event.Reset();
                if (EscapeValve != null)
                    EscapeValve(this, new EscapeValveEventArgs(() => _event.Set()));
                else
                    _event.Set();
            }
            _event.WaitOne();
            // Once every waiter has passed, the count returns to zero and the next Enter starts a
            // new cycle.
            Interlocked.Decrement(ref _counter);
        }
    }
}
