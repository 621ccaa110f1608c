/*
 * Message marked JsonCamelCase telling one recipient, within a customer, that a set of
 * notifications changed to the given status.
 */
using System;
using System.Collections.Generic;
using WelraTro.Toolkit.Json;

namespace WelraTro.Users
{    
    [JsonCamelCase]
    public class UserNotificationUpdatedModel
    {
        public Guid RecipientUserId { get; set; }
        public List<Guid> NotificationIds { get; set; }
        public UserNotificationUpdatedStatus Status { get; set; }
        public Guid CustomerId { get; set; }
    }
}
