/*
 * Single-member enum, so Email has the default value 0.
 */
namespace WelraTro.Users
{    
    public enum UserNotificationTypes
    {
        Email
    }
}
