/*
 * Delegate yielding the repository filters that apply to a given entity type.
 */
using System;
using System.Collections.Generic;

namespace WelraTro.DataAccess
{
	public delegate IEnumerable<IRepositoryFilter> RepositoryFilterFactory(Type entityType);
}
