/*
 * Runs actions and functions under ResilientOptions, synchronously or asynchronously, with or
 * without a retryNotification callback that takes an Exception. Options default to
 * default(ResilientOptions), so callers may omit them. The async overloads also take a
 * CancellationToken.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace WelraTro.Resiliency
{
	public interface IResilientExecutor
	{
		void Execute(Action action, ResilientOptions options = default(ResilientOptions));
		T Execute<T>(Func<T> action, ResilientOptions options = default(ResilientOptions));

		void Execute(Action action, Action<Exception> retryNotification, ResilientOptions options = default(ResilientOptions));
		T Execute<T>(Func<T> action, Action<Exception> retryNotification, ResilientOptions options = default(ResilientOptions));

		/// <summary>
		/// There is no async overload without retryNotification, so async callers always pass that
		/// argument.
		/// </summary>
		Task ExecuteAsync(Func<Task> action, CancellationToken cancellationToken, Action<Exception> retryNotification, ResilientOptions options = default(ResilientOptions));
		Task<T> ExecuteAsync<T>(Func<Task<T>> action, CancellationToken cancellationToken, Action<Exception> retryNotification, ResilientOptions options = default(ResilientOptions));
	}
}
