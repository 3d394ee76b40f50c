/*
 * Looks up translated strings by key, optionally with a default, holds the current culture code
 * and loads translation content; Init refreshes by default while GetContent does not.
 */
using System.Threading.Tasks;
using ActivityManager.Core.InternalServices.Translation.Model;
using ActivityManager.Core.Models;
using ActivityManager.Core.Models.Dealer;

namespace ActivityManager.Core.InternalServices
{
	public interface ITranslationService
    {
        Task<string> GetString(string key);
        Task<string> GetString(string key, string defaultValue);
        Task Reset();
        Task ResetCache();
        Task<TranslationModel> Init(bool refresh = true);
        Task<TranslationModel> GetContent(bool refresh = false);
        string GetCurrentCulture();
        void SetCurrentCulture(string cultureCode);
    }
}
