/*
 * Holds the failures from one validation run. The result is valid exactly when the list is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelraTro.Validation
{
    [Serializable]
    public class ValidationResult
    {
        public virtual bool IsValid { get { return Errors.Count == 0; } }
        public List<ValidationFailure> Errors { get; } = new List<ValidationFailure>();

        public ValidationResult() { }

        public ValidationResult(ValidationFailure error)
        {
            if (error != null) { Errors.Add(error); }
        }

        public ValidationResult(IEnumerable<ValidationFailure> errors)
        {
            // Null entries are filtered out, so a null never counts as a failure.
            if (errors != null) { Errors.AddRange(errors.Where(i => i != null)); }
        }
    }
}
