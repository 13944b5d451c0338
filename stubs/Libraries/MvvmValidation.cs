// Stands in for MvvmValidation: rules per target, run in the order added.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace MvvmValidation
{
    /// <summary>Holds rules by target; the first failing rule of a target ends that target's check.</summary>
    public class ValidationHelper
    {
        private readonly List<KeyValuePair<string, Func<RuleResult>>> _rules = new List<KeyValuePair<string, Func<RuleResult>>>();

        /// <summary>Fails on null or on an empty or white-space string.</summary>
        public void AddRequiredRule(Expression<Func<object>> property, string message)
        {
            var body = property.Body is UnaryExpression conversion ? conversion.Operand : property.Body;
            var getter = property.Compile();
            AddRule(((MemberExpression)body).Member.Name, () =>
            {
                var value = getter();
                return RuleResult.Assert(value != null && !(value is string text && string.IsNullOrWhiteSpace(text)), message);
            });
        }

        public void AddRule(string target, Func<RuleResult> validateDelegate)
        {
            _rules.Add(new KeyValuePair<string, Func<RuleResult>>(target, validateDelegate));
        }

        public ValidationResult Validate(string target)
        {
            var result = new ValidationResult();
            foreach (var rule in _rules.Where(r => r.Key == target))
            {
                if (result.ErrorList.Any(e => e.Target == rule.Key)) continue;
                var outcome = rule.Value();
                if (!outcome.IsValid) result.ErrorList.Add(new ValidationError(rule.Key, outcome.Error));
            }
            return result;
        }
    }

    /// <summary>The outcome of one rule.</summary>
    public class RuleResult
    {
        private RuleResult(bool isValid, string error)
        {
            IsValid = isValid;
            Error = error;
        }

        public bool IsValid { get; }

        public string Error { get; }

        public static RuleResult Valid() => new RuleResult(true, null);

        public static RuleResult Invalid(string error) => new RuleResult(false, error);

        public static RuleResult Assert(bool condition, string error) => condition ? Valid() : Invalid(error);
    }

    /// <summary>The errors found by a validation.</summary>
    public class ValidationResult
    {
        public bool IsValid => ErrorList.Count == 0;

        public ValidationErrorCollection ErrorList { get; } = new ValidationErrorCollection();
    }

    /// <summary>A list of validation errors.</summary>
    public class ValidationErrorCollection : List<ValidationError>
    {
    }

    /// <summary>One failed rule: its target and message.</summary>
    public class ValidationError
    {
        public ValidationError(string target, string errorText)
        {
            Target = target;
            ErrorText = errorText;
        }

        public string Target { get; }

        public string ErrorText { get; }

        public static implicit operator string(ValidationError error) => error.ErrorText;

        public override string ToString() => ErrorText;
    }
}
