/*
 * Handles one MaintenanceItem asynchronously with a logger; the generic form adds no members and
 * only carries a type parameter T.
 */
using System.Threading.Tasks;
using WelraTro.Toolkit;

namespace WelraTro.Maintenance
{
    public interface IMaintenanceHandler
    {
        Task HandleAsync(MaintenanceItem item, ILogger log);
    }

    public interface IMaintenanceHandler<T> : IMaintenanceHandler
    {
    }
}
