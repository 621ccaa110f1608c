/*
 * Exception type for errors in the meta model, for example the one MetaCollection's name indexer
 * throws when a key is missing.
 */
using System;
using System.Runtime.Serialization;

namespace WelraTro.Framework.Meta
{
    /// <summary>
    /// Handles exceptions thrown in the WelraTro.Framework.Meta namespace.
    /// </summary>
    public class MetaModelException : Exception
    {
        public MetaModelException()
        {
        }

        public MetaModelException(string message) :
            base(message)
        {
        }

        public MetaModelException(string message, Exception exception) :
            base(message, exception)
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data, as binary serialization requires.
        /// </summary>
        protected MetaModelException(SerializationInfo info, StreamingContext context) :
            base(info, context)
        {
        }
    }
}
