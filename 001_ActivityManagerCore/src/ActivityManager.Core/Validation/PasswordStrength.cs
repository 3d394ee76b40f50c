/*
 * Defines an ordered scale of password strength levels, numbered zero through five.
 */
namespace ActivityManager.Core.Validation
{
    public enum PasswordStrength
    {
        Blank = 0,

        VeryWeak = 1,

        Weak = 2,

        Medium = 3,

        Strong = 4,

        VeryStrong = 5
    }
}
