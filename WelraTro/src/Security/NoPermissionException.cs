/*
 * Exception type for a denied permission. Its three constructors only pass the message and inner
 * exception on to Exception.
 */
using System;

namespace WelraTro.Security
{
    public class NoPermissionException : Exception
    {
        public NoPermissionException()
        {
        }

        public NoPermissionException(string message) : base(message)
        {
        }

        public NoPermissionException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
