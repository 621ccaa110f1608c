/*
 * Exception type for lease configuration problems; it carries only a message.
 */
using System;

namespace WelraTro.Lease
{
    public class LeaseConfigurationException : Exception
    {
        public LeaseConfigurationException(string message) : base(message)
        {
        }
    }
}
