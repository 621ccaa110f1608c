/*
 * Maps a username filter to a customer and an authentication method. Setting Filter compiles a
 * wildcard regex that IsMatch later tests usernames against. A filter that cannot be compiled
 * leaves no regex, so it never matches.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;
using WelraTro.DataAccess;

namespace WelraTro.Security
{
    public class AuthenticationRouting : IMasterEntity
    {
        private string _filter;
        private Regex _regEx;

        public AuthenticationRouting()
        {
            Id = Guid.NewGuid();
        }

        public Guid Id { get; set; }

        [Required]
        public string Filter
        {
            get { return _filter; }
            set
            {
                _filter = value;
                // The regex is rebuilt on every assignment, so Filter and _regEx always agree.
                _regEx = GetRegex(_filter);
            }
        }

        [Required]
        public Guid CustomerId { get; set; }

        [Required]
        public string AuthenticationMethodId { get; set; }

        public static bool IsValidFilter(string filter)
        {
            return GetRegex(filter) != null;
        }

        private static Regex GetRegex(string filter)
        {
            try
            {
                // For example, "corp*" becomes "corp([\w]*)", which matches "jdoe@corp1" through
                // the first branch or "corp1\jdoe" through the second. The pattern is not
                // anchored, so a match anywhere in the username is enough.
                var translated = filter.Replace("*", @"([\w]*)").Replace("?", "([\\w]{0,1})");
                return new Regex(@"(?("")("".+?(?<!\\)""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@)" + translated
                                 + @")|(" + translated + @"[/|\\]+[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            }
            catch
            {
                // A null filter throws on Replace and also ends here. That makes
                // IsValidFilter(null) false.
                return null;
            }
        }

        public bool IsMatch(string username)
        {
            // The regex is null when Filter was never set or did not compile.
            if (_regEx == null)
            {
                return false;
            }
            return _regEx.IsMatch(username);
        }
    }
}
