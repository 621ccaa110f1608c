/*
 * Describes the data a user notification carries: recipients, title, content, link, tenant and
 * customer ids, extra properties, byte-array attachments and metadata. It also declares the
 * MessageType severity enum used by the MessageType property.
 */
using System;
using System.Collections.Generic;

namespace WelraTro.Users
{
    // WelratroUserNotifications and WelraTroMessageQueueProcessor need this interface
    public interface IUserNotification
    {
        List<Guid> RecipientUserIds { get; set; }
        string Title { get; set; }
        string ContentOrResourceKey { get; set; }
        UserNotificationLink Link { get; set; }
        Guid? TenantId { get; set; }
        Guid CustomerId { get; set; }
        /// <summary>
        /// CreatedBy, MessageId and MessageType have only getters here, so code holding just this
        /// interface cannot assign them.
        /// </summary>
        Guid? CreatedBy { get; }
        Guid? MessageId { get; }
        Dictionary<string, object> ExtraProperties { get; set; }
        /// <summary>
        /// Attachment contents are keyed by string and held as raw byte arrays.
        /// </summary>
        Dictionary<string, byte[]> Attachments { get; set; }
        string NotificationInfo { get; set; }
        List<UserNotificationKeyValueMetaData> MetaData { get; set; }
        /// <summary>
        /// This property is used in the notification settings.
        /// </summary>
        string Type { get; set; }
        MessageType MessageType { get; }
    }

    /// <summary>
    /// Values follow declaration order, so Info is 0 and Error is 3.
    /// </summary>
    public enum MessageType
    {
        Info,
        Success,
        Warning,
        Error
    }
}
