/*
 * Names four menu areas numbered 0 to 3. The default value, 0, is Global.
 */
namespace ActivityManager.Core.Models.MenuItems
{
    public enum MenuOptions
    {
        Global = 0,
        AuditManager = 1,
        ActivityManager = 2,
        Warranty = 3
    }
}
