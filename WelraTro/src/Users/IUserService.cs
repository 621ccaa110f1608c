/*
 * Declares user lookup, creation, update, deletion and content-moving operations. Several lookups
 * exist in both synchronous and Task-returning forms, and the async ones require a
 * CancellationToken with no default.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using WelraTro.DataAccess;

namespace WelraTro.Users
{
    public interface IUserService
    {
        IEnumerable<User> GetAllUsers();
        IEnumerable<User> GetUsers(IEnumerable<Guid> userIds);
        User GetUserById(Guid id);
        User GetUserByEmail(string email);
        Task<List<User>> GetUsersByEmailsAsync(List<string> emails, CancellationToken cancellationToken);
        /// <summary>
        /// Returns a Guid rather than a User; the Async variant below takes the same email plus a
        /// required token.
        /// </summary>
        Guid GetUserIdByEmail(string email);
        Task<Guid> GetUserIdByEmailAsync(string email, CancellationToken cancellationToken);
        bool UserExists(IEnumerable<Guid> userIds);
        void CreateUser(User user);
        /// <summary>
        /// Overload of CreateUser that takes only an email and returns the User as a Task, unlike
        /// the void overload above that takes a User.
        /// </summary>
        Task<User> CreateUser(string email, CancellationToken cancellationToken);
        Task<List<User>> CreateUsers(List<string> emails, CancellationToken cancellationToken);
        void UpdateUser(User user);
        /// <summary>
        /// Command and query objects from WelraTro.DataAccess carry the inputs for moving content
        /// and for its summary.
        /// </summary>
        void MoveUserContent(MoveUserContentCommand command);
        List<MoveContentInfo> GetMoveUserContentSummary(GetMoveUserContentSummaryQuery query);
        void DeleteUserById(Guid id);
    }
}
