/*
 * Runs work on a task-pool task and reports the outcome only through callbacks, since the task is
 * not returned. Failures go to onError, or to DefaultErrorHandler when none is given; onFinally
 * runs in every case.
 */
namespace WelraTro.Toolkit.Threading
{
	using System;
	using System.Threading.Tasks;

	public static class Async
	{
		/// <summary>
		/// Public and static, so replacing it changes handling for every caller without onError; by
		/// default it rethrows inside the task.
		/// </summary>
		public static Action<Exception> DefaultErrorHandler = e => { throw e; };

        public static void Call(Action action, Action onSuccess, Action<Exception> onError = null, Action onFinally = null)
		{
			Task.Factory.StartNew(() =>
			{
				try
				{
					action();
					if (onSuccess != null)
						onSuccess();
				}
				catch (Exception e)
				{
					if (onError == null)
						DefaultErrorHandler(e);
					else
						onError(e);
				}
				finally
				{
					if(onFinally != null)
						onFinally();
				}

			});
		}

        public static void Call<T>(Func<T> action, Action<T> onSuccess, Action<Exception> onError = null, Action onFinally = null)
		{
			Task.Factory.StartNew(() =>
			{
				try
				{
					// onSuccess runs inside the try, so its exceptions also reach the error
					// handler.
					T result = action();
					if (onSuccess != null)
						onSuccess(result);
					return result;
				}
				catch (Exception e)
				{
					if (onError == null)
						DefaultErrorHandler(e);
					else
						onError(e);
				}
				finally
				{
					if (onFinally != null)
						onFinally();
				}

				// Reached only when the error handler returns without throwing.
				return default(T);
			});
		}
	}
}
