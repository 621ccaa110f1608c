/*
 * Disposable queue contract for async T handlers that also receive an IMessageStatus for settling
 * each message. Listeners attach with or without a queue name, with an optional filter expression
 * and QueueListenerOptions. Removal takes only the callback.
 */
using System;
using System.Threading.Tasks;

namespace WelraTro.Events
{
	public interface IRemoteQueue<T> : IDisposable
	{
		Task AddNamedQueueListenerAsync(Func<T, IMessageStatus, Task> handleCallback, string queueName, string filterExpression = null, QueueListenerOptions options = null);
        Task AddListenerAsync(Func<T, IMessageStatus, Task> handleCallback, string filterExpression = null, QueueListenerOptions options = null);
		Task RemoveListenerAsync(Func<T, IMessageStatus, Task> handleCallback);
	}
}
