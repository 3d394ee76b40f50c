/*
 * Contract for a rule that checks a T value, given whether the value is required, and carries a
 * settable message.
 */
namespace ActivityManager.Core.Validation
{
    public interface IValidationRule<T>
    {
        string ValidationMessage { get; set; }
        bool Check(T value, bool required);
    }
}
