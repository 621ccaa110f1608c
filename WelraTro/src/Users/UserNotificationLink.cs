/*
 * Link attached to a notification (title, URL and format), marked with JsonCamelCase.
 */
using WelraTro.Toolkit.Json;

namespace WelraTro.Users
{
    [JsonCamelCase]
    public class UserNotificationLink
    {
        public string Title { get; set; }
        public string Url { get; set; }
        public string Format { get; set; }
    }
}
