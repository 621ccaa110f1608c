/*
 * Exception carrying one or more ValidationFailure objects in Errors. The convenience constructors
 * build a single failure from a message or key and member names, and can attach format parameters.
 * Passing a null collection or array to the main constructors throws ArgumentException instead of
 * leaving Errors null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace WelraTro.Validation
{
    [Serializable]
    public class ValidationException : Exception
    {
        public IEnumerable<ValidationFailure> Errors { get; protected set; }

        private ValidationException() { }

        protected ValidationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }

        public ValidationException(IEnumerable<ValidationFailure> errors)
        {
            Errors = errors ?? throw new ArgumentException("Missing errors", nameof(errors));
        }

        public ValidationException(params ValidationFailure[] errors)
        {
            Errors = errors ?? throw new ArgumentException("Missing errors", nameof(errors));
        }

        public ValidationException(string errorMessageOrKey, params string[] memberNames)

            : this(new[] { new ValidationFailure(errorMessageOrKey, memberNames) })

        { }

        /// <summary>
        /// The chained constructor creates exactly one failure, so First() reaches it and attaches
        /// the parameters afterwards.
        /// </summary>
        public ValidationException(string errorMessageOrKey, object[] errorMessageParameterOrKeys, params string[] memberNames)

            : this(new[] { new ValidationFailure(errorMessageOrKey, memberNames) })
        {
            Errors.First().ErrorMessageParameters = errorMessageParameterOrKeys;
        }
    }
}
