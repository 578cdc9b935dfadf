// A stand-in for Enterprise Library Validation: ValidationFactory builds a validator that runs the
// [SelfValidation] methods of a [HasSelfValidation] type for the asked ruleset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

namespace Microsoft.Practices.EnterpriseLibrary.Validation
{
    public class ValidationResult
    {
        public ValidationResult(string message, object target, string key, string tag, Validator validator)
        {
            Message = message;
            Target = target;
            Key = key;
            Tag = tag;
            Validator = validator;
        }

        public string Message { get; }
        public object Target { get; }
        public string Key { get; }
        public string Tag { get; }
        public Validator Validator { get; }
    }

    public class ValidationResults : IEnumerable<ValidationResult>
    {
        private readonly List<ValidationResult> _results = new List<ValidationResult>();

        public bool IsValid => _results.Count == 0;
        public int Count => _results.Count;

        public void AddResult(ValidationResult validationResult) => _results.Add(validationResult);

        public IEnumerator<ValidationResult> GetEnumerator() => _results.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class Validator
    {
        public ValidationResults Validate(object target)
        {
            var results = new ValidationResults();
            DoValidate(target, results);
            return results;
        }

        protected abstract void DoValidate(object target, ValidationResults results);
    }

    /// <summary>Runs the self-validation methods of one type that belong to one ruleset.</summary>
    internal sealed class SelfValidationValidator : Validator
    {
        private readonly List<MethodInfo> _methods;

        public SelfValidationValidator(Type type, string ruleset)
        {
            _methods = new List<MethodInfo>();
            if (!type.IsDefined(typeof(HasSelfValidationAttribute), false))
                return;
            for (var t = type; t != null; t = t.BaseType)
            {
                foreach (var method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var parameters = method.GetParameters();
                    if (method.ReturnType != typeof(void) || parameters.Length != 1 || parameters[0].ParameterType != typeof(ValidationResults))
                        continue;
                    if (method.GetCustomAttributes(typeof(SelfValidationAttribute), false).Cast<SelfValidationAttribute>()
                        .Any(a => string.Equals(a.Ruleset ?? string.Empty, ruleset ?? string.Empty, StringComparison.Ordinal))
                        && _methods.All(m => m.GetBaseDefinition() != method.GetBaseDefinition()))
                    {
                        _methods.Add(method);
                    }
                }
            }
        }

        protected override void DoValidate(object target, ValidationResults results)
        {
            foreach (var method in _methods)
            {
                try
                {
                    method.Invoke(target, new object[] { results });
                }
                catch (TargetInvocationException ex)
                {
                    results.AddResult(new ValidationResult(ex.InnerException?.Message ?? ex.Message, target, null, null, this));
                }
            }
        }
    }

    public static class ValidationFactory
    {
        public static Validator CreateValidator(Type targetType, string ruleset)
        {
            // Only [SelfValidation] methods are run here. Enterprise Library's factory also builds
            // validators from validation attributes on properties and fields and from
            // configuration.
            return new SelfValidationValidator(targetType, ruleset);
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Validation.Validators
{
    /// <summary>Marks a type whose [SelfValidation] methods take part in validation.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class HasSelfValidationAttribute : Attribute
    {
    }

    /// <summary>Marks a void method taking ValidationResults as a validation of the given ruleset.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = false)]
    public sealed class SelfValidationAttribute : Attribute
    {
        public string Ruleset { get; set; } = string.Empty;
    }
}
