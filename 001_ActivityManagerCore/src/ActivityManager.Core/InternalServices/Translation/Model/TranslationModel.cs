/*
 * Phrase set for one client, as cached and stored by the translation service; a new instance has
 * no phrases and HasContent false, which GetContent treats as needing the full fetch.
 */
using System.Collections.Generic;
using ActivityManager.Core.InternalServices.Localization;

namespace ActivityManager.Core.InternalServices.Translation.Model
{
    public class TranslationModel
    {
        public TranslationModel()
        {
            Phrase = new List<Phrase>();
            HasContent = false;
        }

        public List<Phrase> Phrase { get; set; }
        public decimal Version { get; set; }
        public string Name { get; set; }
        public string Client { get; set; }
        public bool HasContent { get; set; }
    }
}
