/*
 * Contracts for validators: a non-generic form checks support for a runtime type and validates an
 * object. The generic form adds typed sync and async validation.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace WelraTro.Validation
{
    public interface IValidate
    {
        bool CanValidateInstancesOfType(Type type);
        ValidationResult Validate(object instance);
    }

    public interface IValidate<T> : IValidate
    {
        ValidationResult Validate(T instance);
        Task<ValidationResult> ValidateAsync(T instance, CancellationToken cancellationToken);
    }
}
