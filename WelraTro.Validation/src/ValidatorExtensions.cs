/*
 * Helpers that validate an instance and throw ValidationException when failures come back. Each
 * first asks the validator whether it supports the instance's runtime type and returns silently if
 * not. A null instance throws on GetType before validation starts.
 */
using System;
using System.Linq;
using System.Threading;

namespace WelraTro.Validation
{
    public static class ValidatorExtensions
    {
        public static void ValidateAndThrow(this IValidate validator, object instance)
        {
            if (!validator.CanValidateInstancesOfType(instance.GetType())) { return; }

            ValidationResult result = validator.Validate(instance);

            if (result.IsValid) { return; }

            // Each failure is rebuilt with only its message and member names, so
            // ErrorMessageParameters and Data are not carried into the exception.
            throw new ValidationException(result.Errors.Select(
                i => new ValidationFailure(i.ErrorMessage, i.MemberNames.ToArray())));
        }

        public static void ValidateAndThrow<T>(this IValidate<T> validator, T instance)
        {
            if (!validator.CanValidateInstancesOfType(instance.GetType())) { return; }

            ValidationResult result = validator.Validate(instance);

            if (result.IsValid) { return; }

            // The generic overloads pass the original failure objects through unchanged.
            throw new ValidationException(result.Errors);
        }

        public static async System.Threading.Tasks.Task ValidateAndThrowAsync<T>(this IValidate<T> validator, T instance, CancellationToken cancellationToken)
        {
            if (!validator.CanValidateInstancesOfType(instance.GetType())) { return; }

            // The token is handed to ValidateAsync. The type check above runs synchronously,
            // before any awaiting.
            ValidationResult result = await validator.ValidateAsync(instance, cancellationToken);

            if (result.IsValid) { return; }

            throw new ValidationException(result.Errors);
        }
    }
}
