using System;
using System.Collections.Generic;

namespace WelraTro.Users
{
    public interface IUserNotificationSettingsService
    {
        /// <summary>
        /// The most important logic behind the notifications, this decides what kind of notifications will show up in the settings page and in the notis!
        /// </summary>
        /// <param name="userId">The user</param>
        /// <param name="defaultSettings">The settings description. This says what type of notifications are defined for the module/s.</param>
        /// <param name="savedSettings">The settings which the user has saved. The same notificationInfo (for example the customerId) with an isDisabled = true means the user has disabled that definition, it can be more specific like a customer id for example.</param>
        /// <returns>A collection which has the final result of the notification definitions which will show up based on the settings.</returns>
        IEnumerable<UserNotificationSetting> Get(Guid? userId = null, IEnumerable<UserNotificationSetting> defaultSettings = null, IEnumerable<SaveUserNotificationSetting> savedSettings = null);

        /// <summary>
        /// Returns all settings which were not included in the filters - they are decided by us developers, so none of the filters are included. 
        /// You don't want anyone to decide to get invoice notifications by default so it's kind of a filter!
        /// </summary>
        /// <returns>A collection with all non-filtered default settings.</returns>
        IEnumerable<UserNotificationSetting> GetNonFilteredDefaults();

        /// <summary>
        /// Keyed by user id, so the settings of many users can be loaded in one query before
        /// sending.
        /// </summary>
        Dictionary<Guid, SaveUserNotificationSettings> GetSavedSettingsByUserId(IEnumerable<Guid> userIds);

        IEnumerable<SaveUserNotificationSetting> GetSaved(Guid? userId = null);

        /// <summary>
        /// Saves one user setting; the overload below saves a list.
        /// </summary>
        void Set(SaveUserNotificationSetting model);

        void Set(List<SaveUserNotificationSetting> model);

        /// <summary>
        /// Returns whether the user gets the notification. Passing defaultSettings and
        /// savedSettings that were loaded beforehand avoids reloading them for every recipient.
        /// </summary>
        bool ShouldNotify(Guid userId, string pluginName = null, string notificationType = null, string notificationInfo = null,
            IEnumerable<UserNotificationSetting> defaultSettings = null, IEnumerable<SaveUserNotificationSetting> savedSettings = null);

        /// <summary>
        /// Works like the overload above, but takes the user and filter values from the
        /// notification instead of from separate arguments.
        /// </summary>
        bool ShouldNotify(string type, UserNotification notification,
            IEnumerable<UserNotificationSetting> defaultSettings = null, IEnumerable<SaveUserNotificationSetting> savedSettings = null);
    }
}
