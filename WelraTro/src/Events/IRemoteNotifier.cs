/*
 * Disposable subscription contract that adds and removes async callbacks for T under a filter
 * expression string.
 */
using System;
using System.Threading.Tasks;

namespace WelraTro.Events
{
	public interface IRemoteNotifier<T> : IDisposable
	{
		Task AddListenerAsync(string filterExpression, Func<T, Task> handleCallback);
		Task RemoveListenerAsync(string filterExpression, Func<T, Task> handleCallback);
	}
}
