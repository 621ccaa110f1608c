/*
 * Adds maintenance requests singly or in bulk, deletes one by Guid, and lists them through a Func
 * filter. Because the filter is a delegate rather than an expression, it runs in memory.
 */
using System;
using System.Collections.Generic;

namespace WelraTro.Maintenance
{
	public interface IMaintenanceService
	{
		void AddRequest(MaintenanceItem request);
        void AddRequests(IEnumerable<MaintenanceItem> requests);
        void DeleteRequestById(Guid id);

        IEnumerable<MaintenanceItem> GetAllRequests(Func<MaintenanceItem, bool> filter);
    }
}
