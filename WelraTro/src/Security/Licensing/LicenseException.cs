/*
 * Exception for licensing failures, with an optional inner exception that defaults to null.
 */
using System;

namespace WelraTro.Security.Licensing
{
    public class LicenseException : Exception
    {
        public LicenseException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
