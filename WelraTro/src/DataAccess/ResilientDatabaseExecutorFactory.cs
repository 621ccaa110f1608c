/*
 * Delegate building a resilient database executor from a retry count and optional maximum delay.
 */
using System;

namespace WelraTro.DataAccess
{
	public delegate IResilientDatabaseExecutor ResilientDatabaseExecutorFactory(int maxRetryCount, TimeSpan? maxDelay = null);
}
