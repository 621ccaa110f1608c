/*
 * IUserNotification payload addressed to a list of recipient users within a customer and,
 * optionally, a tenant. Text or a resource key travels in one field, alongside an optional link,
 * byte-array attachments keyed by string, extra properties and key-value metadata.
 */
using System;
using System.Collections.Generic;
using WelraTro.Toolkit;

namespace WelraTro.Users
{
    public class SystemUserNotification : IUserNotification
    {
        public List<Guid> RecipientUserIds { get; set; }
        public string ContentOrResourceKey { get; set; }
        public Guid? TenantId { get; set; }
        public Guid CustomerId { get; set; }
        public Guid? CreatedBy { get; set; }
        public Guid? MessageId { get; set; }

        public Dictionary<string, object> ExtraProperties { get; set; }
        public Dictionary<string, byte[]> Attachments { get; set; }
        public string NotificationInfo { get; set; }
        public UserNotificationLink Link { get; set; }
        public string Type { get; set; }
        public string Title { get; set; }
        public MessageType MessageType { get; set; }
        public List<UserNotificationKeyValueMetaData> MetaData { get; set; }
    }
}
