/*
 * An exception for a failure to read the tables in use from the MetaModel, which keeps the
 * original error as its inner exception.
 */
using System;

namespace WelraTro.Reporting.Exceptions
{
    public class MetaModelDimensionsNotMappedException : Exception
    {
        public MetaModelDimensionsNotMappedException(Exception ex) : base(
            "There was a problem fetching the tables in use from the MetaModel", ex)
        {
        }
    }
}
