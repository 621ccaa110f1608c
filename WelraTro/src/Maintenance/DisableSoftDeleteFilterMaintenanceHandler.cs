/*
 * Base handler that runs a synchronous maintenance step inside a SoftDeleteDisableFilterScope,
 * which is disposed even if the step throws, and then returns a completed task; an exception from
 * the step comes out of HandleAsync directly rather than as a faulted task.
 */
using System.Threading.Tasks;
using WelraTro.DataAccess;
using WelraTro.Toolkit;
using WelraTro.Toolkit.Collections.Generic;

namespace WelraTro.Maintenance
{
    public abstract class DisableSoftDeleteFilterMaintenanceHandler<T> : IMaintenanceHandler<T>
    {
        protected abstract void HandleWithSoftDeleteFilterDisabled(MaintenanceItem item, ILogger log);

        public Task HandleAsync(MaintenanceItem item, ILogger log)
        {
            using (new SoftDeleteDisableFilterScope())
            {
                HandleWithSoftDeleteFilterDisabled(item, log);
            }

            return Task.CompletedTask;
        }
    }
}
