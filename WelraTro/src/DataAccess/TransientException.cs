/*
 * Exception type implementing ITransientException with the three usual exception constructors.
 * IsActiveTransient starts as true on every instance and can be changed afterwards.
 */
using System;

namespace WelraTro.DataAccess
{
    public class TransientException : Exception, ITransientException
    {
        private bool isActiveTransient = true;

        public bool IsActiveTransient
        {
            get => isActiveTransient;
            set => isActiveTransient = value;
        }

        public TransientException()
        {
        }

        public TransientException(string message) : base(message)
        {
        }

        public TransientException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
