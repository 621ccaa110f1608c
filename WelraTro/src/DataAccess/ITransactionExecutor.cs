/*
 * Contract for running a delegate under a System.Transactions scope option and isolation level, in
 * void, result-returning and async forms. Every overload defaults to
 * TransactionScopeOption.Required and IsolationLevel.ReadCommitted. Each also takes an optional
 * result validator, a function of a ValidatorContext that returns a bool. IsolationLevel here is
 * the System.Transactions type, not the System.Data one, because only System.Transactions is
 * imported.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Transactions;

namespace WelraTro.DataAccess
{
	public interface ITransactionExecutor
	{
		void Execute(Action action, TransactionScopeOption tcOption = TransactionScopeOption.Required,
							IsolationLevel isolationLevel = IsolationLevel.ReadCommitted, Func<ValidatorContext, bool> resultValidator = null);

		T Execute<T>(Func<T> action, TransactionScopeOption tcOption = TransactionScopeOption.Required,
			IsolationLevel isolationLevel = IsolationLevel.ReadCommitted, Func<ValidatorContext, bool> resultValidator = null);

		/// <summary>
		/// The CancellationToken sits before the optional parameters because C# requires optional
		/// parameters to come last, so async callers must always pass one.
		/// </summary>
		Task<T> ExecuteAsync<T>(Func<Task<T>> action, CancellationToken cancellationToken, TransactionScopeOption tcOption = TransactionScopeOption.Required,
							IsolationLevel isolationLevel = IsolationLevel.ReadCommitted, Func<ValidatorContext, bool> resultValidator = null);


		Task ExecuteAsync(Func<Task> action, CancellationToken cancellationToken, TransactionScopeOption tcOption = TransactionScopeOption.Required, 
			IsolationLevel isolationLevel = IsolationLevel.ReadCommitted, Func<ValidatorContext, bool> resultValidator = null);
	}
}
