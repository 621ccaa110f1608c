/*
 * Lets a property borrow the validation attributes declared on a property of another type. The
 * source type comes from the Type property or, failing that, from the class-level
 * InheritValidationReferenceAttribute. The source property name comes from PropertyName or,
 * failing that, from the validated member's own name. The borrowed attributes are then run against
 * the value through Validator.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace WelraTro.Validation.DataAnnotations
{
    using ValidationResult = System.ComponentModel.DataAnnotations.ValidationResult;

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class InheritValidationAttribute : ValidationAttribute
    {
        public Type Type { get; set; }
        public string PropertyName { get; set; }

        /// <summary>
        /// Runs only the Type and PropertyName set on this attribute, with no class-level fallback.
        /// It stops at the first borrowed attribute that rejects the value.
        /// </summary>
        public override bool IsValid(object value)
        {
            foreach (ValidationAttribute validationAttr in GetValidationAttributes(Type, PropertyName))
            {
                if (!validationAttr.IsValid(value))
                {
                    return false;
                }
            }

            return true;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            Type validationType = Type;

            // The class-level lookup uses inherit true, so an attribute on a base class also
            // supplies the source type.
            if (validationType == null)
            {
                // Use the type specified at the class level
                Type currentType = validationContext.ObjectType;
                InheritValidationReferenceAttribute inheritanceAttribute =
                    currentType.GetCustomAttribute<InheritValidationReferenceAttribute>(inherit: true);

                if (inheritanceAttribute == null)
                {
                    throw new InvalidOperationException(
                        string.Format("The {0} on the member {1} on the class {2} is missing a type specification. Either use the Type property or specify the type using {3} on the class.",
                        typeof(InheritValidationAttribute).FullName,
                        validationContext.MemberName,
                        currentType.FullName,
                        typeof(InheritValidationReferenceAttribute).FullName));
                }

                validationType = inheritanceAttribute.Type;
            }

            // For example, a DTO property Email with no PropertyName borrows the attributes from
            // the source type's Email, so a [Required] there is enforced on the DTO value.
            return ValidateProperty(
                value,
                validationContext,
                validationType,
                PropertyName ?? validationContext.MemberName);
        }

        public static ValidationResult ValidateProperty(object value, ValidationContext validationContext, Type type, string propertyName)
        {
            IEnumerable<ValidationAttribute> validationAttributes = GetValidationAttributes(type, propertyName);
            List<ValidationResult> validationResults = new List<ValidationResult>();
            // Success needs both a true return and an empty result list. Otherwise only the first
            // failure is reported.
            if (Validator.TryValidateValue(value, validationContext, validationResults, validationAttributes) && validationResults.Count == 0)
            {
                return ValidationResult.Success;
            }

            return validationResults.First();
        }

        internal static IEnumerable<ValidationAttribute> GetValidationAttributes(Type type, string propertyName)
        {
            // Only public instance properties are searched. Validation attributes inherited from
            // overridden declarations are included.
            return type.GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance).GetCustomAttributes<ValidationAttribute>(inherit: true);
        }
    }
}
