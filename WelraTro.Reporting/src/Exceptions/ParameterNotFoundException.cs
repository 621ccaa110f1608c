/*
 * A user-friendly exception for a report parameter that is not found. It passes a dotted message
 * key and a message naming the parameter to its base, and keeps the name in Parameter.
 */
using WelraTro.Globalization;

namespace WelraTro.Reporting.Exceptions
{
    public class ParameterNotFoundException : UserFriendlyException
    {
        public string Parameter { get; }

        public ParameterNotFoundException(string parameter) : base("WelraTro.Reporting.Report.Exception.ParameterNotFound",
            $"Parameter: {parameter} not found.")
        {
            Parameter = parameter;
        }
    }
}
