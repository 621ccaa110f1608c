/*
 * Builds maintenance items from typed payloads by XML-serializing them and recording typeof(T) as
 * their type, then passes the items to the service.
 */
using System;
using System.Collections.Generic;
using WelraTro.Toolkit;

namespace WelraTro.Maintenance
{
    public static class MaintenanceServiceExtensions
    {
        public static void AddRequest<T>(this IMaintenanceService service, T data, DateTime? waitUntilDate = null)
        {
            var item = new MaintenanceItem
            {
                Data = XmlUtils.SerializeToString(data),
                Type = typeof(T).GetAssemblyTypeName(),
                WaitUntilDate = waitUntilDate
            };

            service.AddRequest(item);
        }

        public static void AddRequests<T>(this IMaintenanceService service, IEnumerable<T> dataList, DateTime? waitUntilDate = null)
        {
            // Each item's constructor gives it a new id and the current UTC insert time, so a
            // batch is stamped in enumeration order, and all items share the same waitUntilDate.
            var items = new List<MaintenanceItem>(); 
            foreach (var data in dataList)
            {
                items.Add(new MaintenanceItem
                {
                    Data = XmlUtils.SerializeToString(data),
                    Type = typeof(T).GetAssemblyTypeName(),
                    WaitUntilDate = waitUntilDate
                });
            }

            // An empty sequence skips the service call entirely.
            if (items.Count > 0)
            {
                service.AddRequests(items);
            }
        }
    }
}
