/*
 * Declares an empty internal class that has no members or behaviour.
 */
namespace ActivityManager.Core.Models.Action
{
    internal class intCommandParameter
    {

    }
}
