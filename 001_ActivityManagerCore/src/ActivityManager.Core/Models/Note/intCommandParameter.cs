/*
 * Internal empty type with only a parameterless constructor; it carries no data.
 */
namespace ActivityManager.Core.Models.Note
{
    internal class intCommandParameter
    {
        public intCommandParameter()
        {
        }
    }
}
