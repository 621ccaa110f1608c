/*
 * Sends single or batched notifications asynchronously and removes notification data by customer,
 * tenant or notification ids.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace WelraTro.Users
{
    public interface IUserNotificationService
    {
        Task SendAsync(IUserNotification userNotification);

        Task SendBatchAsync(IEnumerable<IUserNotification> notifications);

        void DeleteUserNotificationsForCustomer(Guid customerId);

        void DeleteUserNotificationsForTenant(Guid tenantId);

        /// <summary>
        /// Takes an array of notification ids, not a single id.
        /// </summary>
        void DeleteUserNotificationStatusesForUserNotifications(Guid[] userNotificationIds);

        void RemoveFilesForUserNotifications(Guid[] userNotificationIds);
    }
}
