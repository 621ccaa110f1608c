/*
 * Extends IDatabase with the underlying DbConnection and a Server name.
 */
using System;
using System.Data.Common;

namespace WelraTro.DataAccess
{
	public interface ISqlDatabase : IDatabase, IDisposable
	{
		DbConnection Connection { get; }
		string Server { get; }
	}
}
