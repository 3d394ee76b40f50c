/*
 * Five positions, declared from Left (0) through Center (2) to Right (4).
 */
namespace ActivityManager.Core.Models.CommandBinding
{
    public enum LocationEnum
    {
        Left,
        MidLeft,
        Center,
        MidRight,
        Right,
    }
}
