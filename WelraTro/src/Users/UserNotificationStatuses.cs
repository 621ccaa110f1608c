/*
 * Tracks the processing of one notification for one type: whether it has been processed and when,
 * how many attempts were made, when the last and next attempts fall, and an integer state. New
 * instances get a fresh id and start with zero attempts.
 */
using System;
using WelraTro.DataAccess;

namespace WelraTro.Users
{
    public class UserNotificationStatuses : IMasterEntity
    {
        public Guid Id { get; set; }
        public Guid UserNotificationId { get; set; }
        public string Type { get; set; }
        public bool IsProcessed { get; set; }
        public DateTime? ProcessedAt { get; set; }

        public int Attempts { get; set; }
        public DateTime? LastAttempt { get; set; }
        public DateTime? NextAttempt { get; set; }
        public int State { get; set; }

        public UserNotificationStatuses()
        {
            Id = Guid.NewGuid();
            Attempts = 0;
        }
    }
}
