/*
 * Wraps a value with its rules and the failure messages for binding, and also holds the checklist
 * ValidationRule tree. Validate runs every rule against Value and IsRequired, then raises change
 * notifications for Errors and IsValid.
 */
using System.Collections.Generic;
using System.Linq;
using ActivityManager.Core.Models;

namespace ActivityManager.Core.Validation
{
    /// <summary>A value with its validation rules and the messages of the rules it failed.</summary>
    public class ValidatableObject<T> : BaseModel, IValidity
    {
        private T _value;
        private List<string> _errors = new List<string>();
        /// <summary>
        /// Starts true, so a field shows no error before Validate first runs.
        /// </summary>
        private bool _isValid = true;

        public ValidatableObject() { }

        public ValidatableObject(T value)
        {
            _value = value;
        }

        /// <summary>
        /// Rules are added by callers, and with an empty list Validate always succeeds.
        /// </summary>
        public List<IValidationRule<T>> Validations { get; set; } = new List<IValidationRule<T>>();

        public bool IsRequired { get; set; }

        public T Value
        {
            get => _value;
            set { _value = value; OnPropertyChanged(); }
        }

        public List<string> Errors
        {
            get => _errors;
            set { _errors = value; OnPropertyChanged(); }
        }

        public bool IsValid
        {
            get => _isValid;
            set { _isValid = value; OnPropertyChanged(); }
        }

        public bool Validate()
        {
            // Collects the message of each failing rule in rule order; a failing rule whose
            // message is null still adds a null entry, which makes IsValid false.
            Errors = Validations.Where(v => !v.Check(Value, IsRequired)).Select(v => v.ValidationMessage).ToList();
            IsValid = !Errors.Any();
            return IsValid;
        }
    }

    /// <summary>A checklist rule: which question it targets, the answers that trigger it and its child rules.</summary>
    public class ValidationRule
    {
        public string TargetElement { get; set; }
        public string TargetValue { get; set; }
        public bool ValueIfConditionMet { get; set; }
        public bool IncludeParentNumber { get; set; }
        public string FailedText { get; set; }
        public string FailLocalisationKey { get; set; }
        public List<ValidationRule> ChildRules { get; set; } = new List<ValidationRule>();
    }
}
