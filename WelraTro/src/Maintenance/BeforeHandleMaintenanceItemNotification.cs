/*
 * Notifications raised around the handling of maintenance items; each one carries a logger, and
 * the per-item ones also carry the item being handled.
 */
using WelraTro.Toolkit;

namespace WelraTro.Maintenance
{
    public class BeforeHandleMaintenanceItemNotification
    {
        public ILogger Log { get; set; }
        public MaintenanceItem MaintenanceItem { get; set; }
    }

    public class AfterHandleMaintenanceItemNotification
    {
        public ILogger Log { get; set; }
        public MaintenanceItem MaintenanceItem { get; set; }
    }

    public class AfterHandleMaintenanceItemsNotification
    {
        public ILogger Log { get; set; }
    }
}
