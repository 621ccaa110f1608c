/*
 * Handles a deleted object of type T with a dictionary of named arguments; T is contravariant.
 */
using System.Collections.Generic;

namespace WelraTro.Events
{
	public interface IDeleteHandler<in T>
	{
		void Handle(T deletedObject, IDictionary<string, object> arguments);
	}
}
