/*
 * Phrase data deserialized from the translation JSON: each named phrase holds one value per
 * culture code, with the array starting empty rather than null.
 */
namespace ActivityManager.Core.InternalServices
{
    public class Phrase
    {
        public Phrase()
        {
            translation = new PhraseTranslation[] { };
        }
        public PhraseTranslation[] translation { get; set; }
        public string name { get; set; }
    }

    public class PhraseTranslation
    {
        public string culture { get; set; }
        public string Value { get; set; }
    }
}
