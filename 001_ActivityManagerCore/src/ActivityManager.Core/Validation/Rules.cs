/*
 * Validation rules used by ValidatableObject: each Check returns true when the value passes. Most
 * rules pass anything when the field is not required. The email and password rules pass an empty
 * value only when it is not required, and they test any non-empty text either way.
 */
using System.Linq;
using System.Text.RegularExpressions;

namespace ActivityManager.Core.Validation
{
    public class IsNotNullOrEmptyRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        /// <summary>
        /// Whitespace-only text such as " " fails when required; a non-string value fails only if
        /// its ToString result is blank.
        /// </summary>
        public bool Check(T value, bool required) => !required || (value != null && !string.IsNullOrWhiteSpace(value.ToString()));
    }

    public class IsTrue<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public bool Check(T value, bool required) => !required || value is bool b && b;
    }

    public class NotZero<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        /// <summary>
        /// Only a boxed int counts, so a long or double fails when required even if it is non-zero.
        /// </summary>
        public bool Check(T value, bool required) => !required || value is int i && i != 0;
    }

    public class EmailAddressRule<T> : IValidationRule<T>
    {
        static readonly Regex Email = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        public string ValidationMessage { get; set; }

        public bool Check(T value, bool required)
        {
            var text = value as string;
            return string.IsNullOrEmpty(text) ? !required : Email.IsMatch(text);
        }
    }

    public class EqualStringRule<T> : IValidationRule<T>
    {
        public string CompareString { get; set; }

        public string ValidationMessage { get; set; }

        /// <summary>
        /// Ignores required, and null counts as empty, so a null value matches an empty or null
        /// CompareString.
        /// </summary>
        public bool Check(T value, bool required) => (value as string ?? string.Empty) == (CompareString ?? string.Empty);
    }

    /// <summary>At least 8 characters with a lower case letter, an upper case letter, a digit and a special character.</summary>
    public class PasswordStrengthRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public bool Check(T value, bool required)
        {
            var text = value as string;
            if (string.IsNullOrEmpty(text))
                return !required;
            // Special means any char that is not a letter or digit, so a space counts; e.g.
            // "Abcdef1!" passes, while "abcdef1!" fails because it has no upper case letter.
            return text.Length >= 8 && text.Any(char.IsLower) && text.Any(char.IsUpper) && text.Any(char.IsDigit) && text.Any(c => !char.IsLetterOrDigit(c));
        }
    }
}
