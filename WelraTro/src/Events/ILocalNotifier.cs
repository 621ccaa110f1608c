/*
 * In-process notification contract. Callers register and remove sync or async callbacks that take
 * a notification and a dictionary of named arguments, and RaiseNotification accepts the same pair.
 * HasListeners reports whether any listener is registered. The generic ILocalNotifier<T> adds
 * typed overloads, including a sync listener that also receives an Autofac ILifetimeScope.
 */
using Autofac;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace WelraTro.Events
{
	public interface ILocalNotifier
	{
		void AddListener(Action<object, IDictionary<string, object>> handleCallback);
		void AddAsyncListener(Func<object, IDictionary<string, object>, Task> handleCallback);

		void RemoveListener(Action<object, IDictionary<string, object>> handleCallback);
		void RemoveAsyncListener(Func<object, IDictionary<string, object>, Task> handleCallback);

		void RaiseNotification(object notification, IDictionary<string, object> arguments);

		bool HasListeners();
	}

	/// <summary>
	/// Because it extends the untyped contract, an implementation must serve both object-typed and
	/// T-typed callbacks and notifications.
	/// </summary>
	public interface ILocalNotifier<T> : ILocalNotifier
	{
		void AddListener(Action<T, IDictionary<string, object>> handleCallback);
		void AddListener(Action<T, IDictionary<string, object>, ILifetimeScope> handleCallback);
		void AddAsyncListener(Func<T, IDictionary<string, object>, Task> handleCallback);

		void RemoveListener(Action<T, IDictionary<string, object>> handleCallback);
		void RemoveAsyncListener(Func<T, IDictionary<string, object>, Task> handleCallback);

		void RaiseNotification(T notification, IDictionary<string, object> arguments);
	}
}
