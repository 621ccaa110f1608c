/*
 * Three statuses numbered 0 to 2 in declaration order.
 */
namespace WelraTro.Users
{
    public enum UserNotificationUpdatedStatus
    {
        Read,
        Visited,
        Deleted
    }
}
