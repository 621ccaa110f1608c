/*
 * Logs an exception alone, with an untyped custom-data dictionary, or with that dictionary plus
 * string tags.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace WelraTro.Logging
{
	public interface IExceptionLogService
	{
		void Log(Exception exception);
		void Log(Exception exception, IDictionary userCustomData);
		void Log(Exception exception, IDictionary userCustomData, IEnumerable<string> tags);
	}
}
