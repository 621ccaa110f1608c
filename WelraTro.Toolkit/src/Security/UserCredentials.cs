namespace WelraTro.Toolkit.Security
{
    /// <summary>
    /// A user's name, domain and password; a "domain\user" name marks a Windows user.
    /// </summary>
    public class UserCredentials
    {
        public UserCredentials(string domainUser)
        {
            // Only the first backslash splits: "a\b\c" gives domain "a" and user "b\c". A null
            // name leaves both Domain and User null.
            int pos = (domainUser ?? string.Empty).IndexOf('\\');
            Domain = (pos < 0) ? null : domainUser.Substring(0, pos);
            User = (pos < 0) ? domainUser : domainUser.Substring(pos + 1);
        }

        public UserCredentials(string domain, string user, string password)
        {
            Domain = domain;
            User = user;
            Password = password;
        }

        public string Domain { get; private set; }
        public string User { get; private set; }
        public string Password { get; private set; }
        public string UserId { get; set; }

        public bool IsWindowsUser
        {
            get { return !string.IsNullOrEmpty(Domain); }
        }

        public string DomainUser
        {
            get { return IsWindowsUser ? Domain + @"\" + User : User; }
        }
    }
}
