/*
 * Supplies validators, either by generic type argument or by runtime Type.
 */
using System;

namespace WelraTro.Validation
{
    public interface IValidatorFactory
    {
        IValidate<T> GetValidator<T>();
        IValidate GetValidator(Type type);
    }
}
