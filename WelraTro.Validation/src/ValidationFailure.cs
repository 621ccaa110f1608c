/*
 * One validation error: a message or key, the affected member names, optional format parameters
 * and an arbitrary Data payload. It can be formatted through IFormattable using those parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelraTro.Validation
{
    [Serializable]
    public class ValidationFailure : IFormattable
    {
        public object[] ErrorMessageParameters { get; set; }
        public string ErrorMessage { get; set; }
        public object Data { get; set; }
        public List<string> MemberNames { get { return _memberNames; } }

        private List<string> _memberNames = new List<string>();

        private ValidationFailure() { }

        public ValidationFailure(string errorMessage, params string[] memberNames)
        {
            ErrorMessage = errorMessage;

            if (memberNames != null)
            {
                // Duplicate names are dropped, so ("Name", "Name") stores one entry. A null array
                // leaves the list empty.
                _memberNames.AddRange(memberNames.Distinct());
            }
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            // The format argument is the template, not ErrorMessage. For example, "{0} is too
            // long" with parameters ["Title"] gives "Title is too long". With null parameters, any
            // placeholder throws FormatException.
            return string.Format(formatProvider, format, ErrorMessageParameters ?? new object[] { });
        }
    }
}
