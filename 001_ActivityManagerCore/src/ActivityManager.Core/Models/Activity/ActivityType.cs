/*
 * Numbering starts at 1, so the default value 0 matches no named member.
 */
namespace ActivityManager.Core.Models.Activity
{
    public enum ActivityType
    {
        Both = 1,
        Dealer = 2,
        Customer = 3,
        None = 4,
    }
}
