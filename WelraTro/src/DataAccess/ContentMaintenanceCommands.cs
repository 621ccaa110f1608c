using System;

namespace WelraTro.DataAccess
{
    /// <summary>
    /// Command used to move all user owned content from one user to another
    /// </summary>
    public class MoveUserDomainContentCommand
    {
        /// <summary>
        /// The Id of the user that is being deleted and will have their data moved from
        /// </summary>
        public Guid FromUserId { get; set; }

        /// <summary>
        /// The display name of the user from whom the data is being moved.  This
        /// is cosmetic and for logging purposes only
        /// </summary>
        public string FromUserDisplayName { get; set; }

        /// <summary>
        /// The id of the user who will become the owner of the moved data
        /// </summary>
        public Guid ToUserId { get; set; }
    }

    /// <summary>
    /// Implement this query to get a summary of content owned by a user that is 
    /// about to be moved
    /// </summary>
    public class MoveUserDomainContentSummaryQuery
    {
        /// <summary>
        /// The Id of the user that is being deleted and will have their data moved from
        /// </summary>
        public Guid FromUserId { get; set; }

        /// <summary>
        /// The display name of the user from whom the data is being moved.  This
        /// is cosmetic and for logging purposes only
        /// </summary>
        public string FromUserDisplayName { get; set; }

    }

    /// <summary>
    /// Represents a piece of content of a given type that is owned by a user
    /// </summary>
    public class MoveContentInfo
    {

        /// <summary>
        /// How many instances of this type of content are involved
        /// </summary>
        public int Count { get; set; }

        /// <summary>
        /// The name of the entity that contains the content
        /// </summary>
        public string Entity { get; set; }

        /// <summary>
        /// The name of the service which is responsible for the moving of this data
        /// </summary>
        public string ServiceName { get; set; }

        /// <summary>
        /// Gives output such as "Report: 3".
        /// </summary>
        public override string ToString()
        {
            return $"{Entity}: {Count}";
        }
    }

}
