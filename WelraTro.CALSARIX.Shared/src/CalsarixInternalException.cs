/*
 * Wraps an inner exception with a message string, passing both straight to the base Exception
 * constructor.
 */
using System;

namespace WelraTro.CALSARIX.Shared
{
#pragma warning disable S1165, S3925

    public class CalsarixInternalException : Exception
    {
        public CalsarixInternalException(string stringResource, Exception innerException)
            : base(stringResource, innerException)
        {
        }
    }

#pragma warning restore S1165, S3925
}
