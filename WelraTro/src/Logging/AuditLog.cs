/*
 * Persisted audit record of an action: who performed it (user id, IP address, name and email), for
 * which customer and tenant, when, and the action type, message, data and session. The user,
 * customer and tenant ids are nullable, and unlike Job, nothing here sets Id or CreationDate by
 * default.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using WelraTro.DataAccess;

namespace WelraTro.Logging
{
    public class AuditLog : IMasterEntity
    {
        public Guid Id { get; set; }

        public Guid? UserId { get; set; }
        public string UserIpAddress { get; set; }

        public string UserName { get; set; }
        public string Email { get; set; }

        public Guid? CustomerId { get; set; }
        public string CustomerName { get; set; }

        public Guid? TenantId { get; set; }
        public string TenantName { get; set; }

        public DateTime CreationDate { get; set; }
        public string ActionType { get; set; }
        public string Message { get; set; }
        public string Data { get; set; }
        public string SessionId { get; set; }
    }
}
