/*
 * Message that carries a customer id and the id of a deleted user.
 */
using System;

namespace WelraTro.Users
{
    public class UserDeletedNotification
    {
        public Guid CustomerId { get; set; }
        public Guid DeletedUserId { get; set; }
    }
}
