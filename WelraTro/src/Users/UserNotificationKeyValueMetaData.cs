/*
 * One key-value pair of notification metadata; the parameterless constructor leaves both strings
 * null.
 */
namespace WelraTro.Users
{
    public class UserNotificationKeyValueMetaData
    {
        public string Key { get; set; }
        public string Value { get; set; }

        public UserNotificationKeyValueMetaData()
        {
        }

        public UserNotificationKeyValueMetaData(string key, string value)
        {
            Key = key;
            Value = value;
        }
    }
}
