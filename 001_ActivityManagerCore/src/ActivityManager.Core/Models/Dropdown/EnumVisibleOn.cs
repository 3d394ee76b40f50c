/*
 * Lists visibility options numbered 0 to 7. These are not bit flags: Pass | Fail equals 3, which
 * is Let.
 */
namespace ActivityManager.Core.Models.Dropdown
{
    public enum VisibleOn
    {
        None = 0,
        Pass = 1,
        Fail = 2,
        Let = 3,
        PassFail = 4,
        PassLet = 5,
        FailLet = 6,
        All = 7
    }
}
