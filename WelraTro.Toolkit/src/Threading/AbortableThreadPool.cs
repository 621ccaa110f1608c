/*
 * Queues callbacks to the system thread pool while tracking them so they can be cancelled or
 * aborted. Each queued item goes into a FIFO list and posts one ProcessItem; whichever ProcessItem
 * runs first takes the list's head, not necessarily its own item. A running item moves from the
 * list into the thread map under the same lock, so Cancel finds a pending item in exactly one
 * place. Both collections are guarded by locking m_callbacks.
 */
namespace WelraTro.Toolkit.Threading
{
	using System;
	using System.Collections.Generic;
	using System.Threading;

	public sealed class ThreadPoolItem
	{
		internal ThreadPoolItem (ExecutionContext context, WaitCallback callback, object state)
		{
			Context = context;
			Callback = callback;
			State = state;
		}

		internal WaitCallback Callback { get; private set; }

		internal object State { get; private set; }

		internal ExecutionContext Context { get; private set; }
	}

	public static class AbortableThreadPool
	{
		private static readonly LinkedList<ThreadPoolItem> m_callbacks = new LinkedList<ThreadPoolItem> ();
		private static readonly Dictionary<ThreadPoolItem, Thread> m_threads = new Dictionary<ThreadPoolItem, Thread> ();

		public static ThreadPoolItem QueueUserWorkItem (WaitCallback callback)
		{
			return QueueUserWorkItem (callback, null);
		}

		public static ThreadPoolItem QueueUserWorkItem (WaitCallback callback, object state)
		{
			if (callback == null)
			{
				throw new ArgumentNullException ("callback");
			}

			// Captures the caller's execution context so the callback runs under it on the pool
			// thread.
			var item = new ThreadPoolItem (ExecutionContext.Capture (), callback, state);
			lock (m_callbacks)
			{
				m_callbacks.AddLast (item);
			}
			// A cancelled item still leaves this posted ProcessItem, which then finds the list
			// empty or takes a later item.
			ThreadPool.QueueUserWorkItem (ProcessItem);
			return item;
		}

		public static ThreadPoolItemStatus Cancel (ThreadPoolItem item, bool allowAbort)
		{
			if (item == null)
			{
				throw new ArgumentNullException ("item");
			}
			lock (m_callbacks)
			{
				// Linear search using reference equality, since ThreadPoolItem does not override
				// Equals.
				var node = m_callbacks.Find (item);
				if (node != null)
				{
					m_callbacks.Remove (node);
					return ThreadPoolItemStatus.Queued;
				}
				if (m_threads.ContainsKey (item))
				{
					if (allowAbort)
					{
						m_threads [item].Abort ();
						m_threads.Remove (item);
						return ThreadPoolItemStatus.Aborted;
					}
					return ThreadPoolItemStatus.Executing;
				}
				// Also returned for items this pool never queued.
				return ThreadPoolItemStatus.Completed;
			}
		}

		private static void ProcessItem (object state)
		{
			ThreadPoolItem item = null;
			try
			{
				lock (m_callbacks)
				{
					if (m_callbacks.Count > 0)
					{
						item = m_callbacks.First.Value;
						m_callbacks.RemoveFirst ();
						// Moved under the same lock as the removal, so Cancel never misses an item
						// between the list and the map.
						m_threads.Add (item, Thread.CurrentThread);
					}
				}
				if (item != null)
					ExecutionContext.Run (item.Context, _ => item.Callback.Invoke (item.State), null);
			}
			finally
			{
				lock (m_callbacks)
				{
					if (item != null)
					{
						// Removal is harmless if Cancel already removed the item after aborting
						// it.
						m_threads.Remove (item);
					}
				}
			}
		}
	}
}
