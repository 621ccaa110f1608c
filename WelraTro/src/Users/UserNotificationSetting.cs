using System;
using System.Collections.Generic;
using System.Linq;
using WelraTro.Configuration;

namespace WelraTro.Users
{
    /// <summary>
    /// A user notification setting 
    /// </summary>
    
    public class UserNotificationSettings : IComplexSetting
    {
        /// <summary>
        /// Starts as an empty list so callers can add without a null check.
        /// </summary>
        public List<UserNotificationSetting> Settings { get; set; } = new List<UserNotificationSetting>();
        public int? SortOrder { get; set; }
    }

    /// <summary>
    /// Used from UI and stored to UserSettings
    /// </summary>

    public class UserNotificationSetting
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string FeatureId { get; set; }
        public string NotificationInfo { get; set; }
        public string Type { get; set; }
        public string Title { get; set; }
        public bool Enabled { get; set; }
        public bool Visible { get; set; }
        /// <summary>
        /// Only used in UI to specify children, when saving it will only take root level, so anything in children will not be stored
        /// </summary>

        public List<UserNotificationSetting> Settings { get; set; } = new List<UserNotificationSetting>();
    }

    /// <summary>
    /// Save payload holding only id and enabled state per setting.
    /// </summary>
    public class SaveUserNotificationSettings : IComplexUserSetting
    {
        public List<SaveUserNotificationSetting> Settings { get; set; }
    }

    public class SaveUserNotificationSetting
    {
        public virtual Guid Id { get; set; }
        public virtual bool Enabled { get; set; }
    }
}
