using System;
using System.Collections.Generic;
using System.Threading;

#nullable enable

namespace WelraTro.Toolkit
{
    /// <summary>
    /// A blocking queue. The semaphore count equals the number of queued items, so Dequeue waits
    /// until an item is present.
    /// </summary>
    public class SynchronizedQueue<T> : IDisposable
    {
        private readonly Semaphore _semaphore;
        private readonly Queue<T> _q = new Queue<T>();

        public SynchronizedQueue(int size = int.MaxValue)
        {
            // Release throws SemaphoreFullException once the count would pass size, before the
            // item is queued.
            _semaphore = new Semaphore(0, size);
        }

        public int Count
        {
            get
            {
                lock (_q) return _q.Count;
            }
        }

        public void Enqueue(T item)
        {
            // Null items are rejected outright, so a value returned by Dequeue is never a queued
            // null.
            if (item == null)
                throw new ArgumentNullException(nameof(item));

            // Released inside the lock, before the item is queued: a full queue takes no item, and
            // a woken consumer waits for the lock and so always finds the item there.
            lock (_q)
            {
                _semaphore.Release();
                _q.Enqueue(item);
            }
        }

        public T Dequeue()
        {
            // Blocks with no timeout. After Dispose, waiting throws ObjectDisposedException.
            _semaphore.WaitOne();

            lock (_q)
            {
                return _q.Dequeue();
            }
        }

        public void Dispose()
        {
            _semaphore.Dispose();
        }
    }
}
