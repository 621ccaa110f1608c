/*
 * Extends IEntity with a read-write TenantId Guid property.
 */
using System;

namespace WelraTro.DataAccess
{
	public interface ITenantEntity : IEntity
	{
		Guid TenantId { get; set; }
	}
}
