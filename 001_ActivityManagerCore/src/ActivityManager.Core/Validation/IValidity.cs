/*
 * Exposes a settable IsValid flag for objects that carry a validity state.
 */
namespace ActivityManager.Core.Validation
{
    public interface IValidity
    {
        bool IsValid { get; set; }
    }
}
