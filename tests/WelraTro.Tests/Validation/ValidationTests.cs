/*
 * Tests the validation helpers. InheritValidation brings DataAnnotations rules from the type named
 * by InheritValidationReference onto a model property, and a model without that reference throws
 * on validation. ValidateAndThrow on an IValidate returns quietly for instances of other types and
 * throws a ValidationException carrying the failures when validation fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading;
using System.Threading.Tasks;
using WelraTro.Validation;
using WelraTro.Validation.DataAnnotations;
using Xunit;
using ValidationResult = WelraTro.Validation.ValidationResult;
using ValidationException = WelraTro.Validation.ValidationException;

namespace WelraTro.Tests.Validation
{
    public class ValidationTests
    {
        public class Entity
        {
            /// <summary>
            /// Code is required and at most 5 characters long.
            /// </summary>
            [Required, StringLength(5)]
            public string Code { get; set; }
        }

        [InheritValidationReference(typeof(Entity))]
        public class EntityModel
        {
            [InheritValidation]
            public string Code { get; set; }
        }

        public class UnreferencedModel
        {
            [InheritValidation]
            public string Code { get; set; }
        }

        [Theory]
        [InlineData("abc", true)]
        [InlineData("toolong", false)]
        [InlineData(null, false)]
        public void InheritedRulesApply(string code, bool valid)
        {
            var model = new EntityModel { Code = code };
            var results = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
            // Passing true for validateAllProperties makes DataAnnotations check StringLength as
            // well, not only Required.
            Assert.Equal(valid, Validator.TryValidateObject(model, new ValidationContext(model), results, true));
        }

        [Fact]
        public void MissingTypeReferenceThrows()
        {
            var model = new UnreferencedModel { Code = "x" };
            // Without InheritValidationReference on the class, the inherited rules cannot be found
            // and validation throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => Validator.TryValidateObject(model, new ValidationContext(model), null, true));
        }

        class CodeValidator : IValidate<Entity>
        {
            /// <summary>
            /// Only Entity is accepted, so other instances bypass Validate.
            /// </summary>
            public bool CanValidateInstancesOfType(Type type) { return type == typeof(Entity); }
            public ValidationResult Validate(object instance) { return Validate((Entity)instance); }
            public ValidationResult Validate(Entity instance)
            {
                return instance.Code == null ? new ValidationResult(new ValidationFailure("Code missing", "Code")) : new ValidationResult();
            }
            public Task<ValidationResult> ValidateAsync(Entity instance, CancellationToken token) { return Task.FromResult(Validate(instance)); }
        }

        [Fact]
        public void ValidateAndThrowCarriesFailures()
        {
            IValidate validator = new CodeValidator();
            validator.ValidateAndThrow(new Entity { Code = "a" });
            // A string is not an Entity and CanValidateInstancesOfType rejects it, so no exception
            // is expected here.
            validator.ValidateAndThrow("not an entity");
            var ex = Assert.Throws<ValidationException>(() => validator.ValidateAndThrow(new Entity()));
            // Entity with a null Code yields exactly one failure, tied to member "Code".
            Assert.Equal(new[] { "Code" }, Assert.Single(ex.Errors).MemberNames);
        }
    }
}
