/*
 * Extends IEntity with a read-write CustomerId Guid property.
 */
using System;

namespace WelraTro.DataAccess
{
	public interface ICustomerEntity : IEntity
	{
		Guid CustomerId { get; set; }
	}
}
