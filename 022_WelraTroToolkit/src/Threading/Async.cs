namespace WelraTro.Toolkit.Threading
{
	using System;
	using System.Threading.Tasks;

	public static class Async
	{
		public static Action<Exception> DefaultErrorHandler = e => { throw e; };

        public static void Call(Action action, Action onSuccess, Action<Exception> onError = null, Action onFinally = null)
		{
			Task.Factory.StartNew(() =>
			{
				try
				{
					action();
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
					return action();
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

				return default(T);
			});
		}
	}
}
