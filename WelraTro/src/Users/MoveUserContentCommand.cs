/*
 * Mediator command that names an admin user, a source user and a target user within one customer
 * and tenant. Its response carries the list of MoveContentInfo passed to its constructor.
 */
using System;
using System.Collections.Generic;
using WelraTro.DataAccess;
using WelraTro.Infrastructure.Mediator;

namespace WelraTro.Users
{
    public class MoveUserContentCommand : IRequest<MoveUserContentCommandResponse>
    {
        public Guid AdminUserId { get; set; }

        public Guid FromUserId { get; set; }

        public Guid ToUserId { get; set; }

        public Guid CustomerId { get; set; }

        public Guid TenantId { get; set; }
    }

    public class MoveUserContentCommandResponse
    {
        public List<MoveContentInfo> ContentSummary { get; set; }

        /// <summary>
        /// Stores the given list as is, so a null list stays null.
        /// </summary>
        public MoveUserContentCommandResponse(List<MoveContentInfo> contentSummary)
        {
            ContentSummary = contentSummary;
        }
    }
}
