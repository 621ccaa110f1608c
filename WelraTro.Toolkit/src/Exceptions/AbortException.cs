/*
 * Abstract exception base offering the three usual constructors for derived abort exceptions.
 */
using System;

namespace WelraTro.Toolkit.Exceptions
{
	public abstract class AbortException : Exception
	{
		protected AbortException()
		{
		}

		protected AbortException(string message) : base(message)
		{
		}

		protected AbortException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
