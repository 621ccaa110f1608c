/*
 * Stored notification for a single recipient user, with its content, link, info and metadata all
 * kept as strings. It has read, visited and deleted flags, and the first two each have an optional
 * timestamp.
 */
using System;
using WelraTro.DataAccess;
using WelraTro.Toolkit;

namespace WelraTro.Users
{
    public class UserNotification : IMasterEntity
    {
        public Guid? TenantId { get; set; }
        public Guid CustomerId { get; set; }
        public Guid? CreatedBy { get; set; }
        public Guid? MessageId { get; set; }

        public string Type { get; set; }
        
        public MessageType MessageType { get; set; }
        public Guid RecipientUserId { get; set; }

        public string Title { get; set; }

        public string Content { get; set; }

        public string Link { get; set; }

        public string NotificationInfo { get; set; }

        public string MetaData { get; set; }

        #region IEntity props
        public Guid Id { get; set; }
        public DateTime CreatedAt { get; set; }
        #endregion

        public bool MarkedAsRead { get; set; }
        public DateTime? MarkedAsReadAt { get; set; }

        public bool MarkedAsVisited { get; set; }
        public DateTime? MarkedAsVisitedAt { get; set; }

        /// <summary>
        /// Deletion is only a flag, so a notification marked deleted is still stored.
        /// </summary>
        public bool MarkedAsDeleted { get; set; }

        public UserNotification()
        {
            // Each new instance gets the current UTC time and a fresh id.
            CreatedAt = DateTime.UtcNow;
            Id = Guid.NewGuid();
        }
    }
}
