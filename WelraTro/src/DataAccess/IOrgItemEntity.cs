/*
 * Extends IEntity with a read-write ContextId Guid property.
 */
using System;

namespace WelraTro.DataAccess
{
	public interface IOrgItemEntity : IEntity
	{
		Guid ContextId { get; set; }
	}
}
