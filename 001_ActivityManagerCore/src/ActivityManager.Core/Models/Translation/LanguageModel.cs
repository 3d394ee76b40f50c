/*
 * A language's name and code; ToString returns the name.
 */
namespace ActivityManager.Core.Models.Translation
{
    public class LanguageModel
    {
        public string Name { get; set; }
        public string Code { get; set; }

        public override string ToString() => Name;
    }
}
