/*
 * Serves translated strings from one TranslationModel cached under a single key, loaded from the
 * server or, when offline or not refreshing, from the stored Translations.json. Init and
 * GetContent fill the cache, and GetString reads it, loading the stored file if the entry is
 * missing. GetString then finds a phrase by key and a translation by culture, falling back to
 * English and then to the caller's default. GetContent caches the static phrases first; when a
 * refresh is asked for or content is lacking, it fetches the full set and merges its new phrases
 * into that static model. Each successful fetch overwrites the stored file.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using ActivityManager.Core.API.APIService;
using ActivityManager.Core.API.HttpClient;
using ActivityManager.Core.API.HttpClient.Model;
using ActivityManager.Core.InternalServices.Caching;
using ActivityManager.Core.InternalServices.Localization;
using ActivityManager.Core.InternalServices.Storage;
using ActivityManager.Core.InternalServices.Translation.Model;
using MvvmCross;
using Newtonsoft.Json;
using Serilog;
using Xamarin.Forms;
using List = System.Collections.Generic.List<ActivityManager.Core.InternalServices.Phrase>;

namespace ActivityManager.Core.InternalServices
{
    public class InMemoryCacheTranslationService : ITranslationService
    {
        private readonly ActivityManager.Core.API.APIService.IAPIService _apiService;
        private readonly IFileSystemService _fileSystemService;
        private readonly ILocalize _localise;
        private readonly string _translationCacheKey = "TranslationCache";
        private readonly IInMemoryCache<TranslationModel> _cache;
        /// <summary>
        /// Static model captured by GetContent just before the full fetch; GetContentFromServer
        /// merges new phrases into it, or returns it when the fetch fails. It stays null until
        /// GetContent takes that branch.
        /// </summary>
        private TranslationModel _staticTranslation;

        /// <summary>
        /// TryResolve leaves a field null instead of throwing when nothing is registered. The
        /// localizer comes from the Xamarin.Forms DependencyService on iOS and Android and from the
        /// container on UWP; on any other platform it stays unset.
        /// </summary>
        public InMemoryCacheTranslationService()
        {            
            Mvx.TryResolve(out _apiService);
            Mvx.TryResolve(out _fileSystemService);
            Mvx.TryResolve(out _cache);
            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
            {
                _localise = DependencyService.Get<ILocalize>();
            }
            else if (Device.RuntimePlatform == Device.UWP)
            {
                Mvx.TryResolve(out _localise);
            }               
        }

        /// <summary>
        /// refresh only chooses which loader is handed to the cache for this key: the server (which
        /// itself falls back to the file when offline) or the stored file alone.
        /// </summary>
        public async Task<TranslationModel> Init(bool refresh = true)
        {
            if (refresh)
            {
                return await _cache.GetOrAdd(_translationCacheKey, _ => GetStaticFromServer());
            }
            else
            {
                return await _cache.GetOrAdd(_translationCacheKey, _ => GetStoredTranslations());
            }
        }

        /// <summary>
        /// An empty string is returned for a null or empty key or for any key with no usable
        /// translation.
        /// </summary>
        public async Task<string> GetString(string key)
        {
            return await GetString(key, string.Empty);
        }

        public async Task<string> GetString(string key, string defaultValue)
        {
            // The culture is read before the key check, so the localizer is consulted even for an
            // empty key.
            var initialCulture = _localise.GetCurrentCultureInfo().Name;
            if (!string.IsNullOrEmpty(key))
            {
                // On a cache miss, the stored file is loaded through Init(false) and the cache is
                // read again; if there is still no model, the default is returned.
                var translationModel = await _cache.Get(_translationCacheKey);
                if (translationModel == null)
                {
                    await Init(false);
                    translationModel = await _cache.Get(_translationCacheKey);
                }
                if (translationModel != null)
                {
                    var phrase = translationModel.Phrase.Find(x => x.name == key);
                    if (phrase != null)
                    {
                        // Maps four full culture names, compared case-insensitively, to the codes
                        // used in the phrase data. For example, "en-GB" becomes "en" and "ko-KR"
                        // becomes "kr". Any other name, such as "fr-FR", is used unchanged and
                        // must equal a translation's culture exactly.
                        var defaultLanguage = initialCulture;
                        if (initialCulture.ToLowerInvariant() == "en-gb")
                            defaultLanguage = "en";
                        if (initialCulture.ToLowerInvariant() == "es-es")
                            defaultLanguage = "es";
                        if (initialCulture.ToLowerInvariant() == "zh-hans")
                            defaultLanguage = "zh";
                        if (initialCulture.ToLowerInvariant() == "ko-kr")
                            defaultLanguage = "kr";

                        // If a phrase lists the same culture twice, the first entry wins.
                        var translation = phrase.translation.FirstOrDefault(x => x.culture == defaultLanguage);
                        if (translation != null)
                            return translation.Value;

                        Log.Verbose("TranslationKey: {0} is missing is {1}", key, defaultLanguage);
                        // With no "en" entry, FirstOrDefault yields null and reading Value throws
                        // NullReferenceException, which is caught here to return the default.
                        try
                        {
                            return phrase.translation.FirstOrDefault(x => x.culture == "en").Value;
                        }
                        catch (NullReferenceException)
                        {
                            Log.Verbose("TranslationKey: {0} is missing in English", key);
                            return defaultValue;
                        }
                    }
                    // Reached only when no phrase has this name; Find returns the first phrase if
                    // names repeat.
                    Log.Verbose("TranslationKey: {0} is missing", key);
                }                
            }
            return defaultValue;
        }

        public string GetCurrentCulture()
        {
            return _localise.GetCurrentCultureInfo().Name;
        }

        public void SetCurrentCulture(string cultureCode)
        {
            // CultureInfo throws CultureNotFoundException for a code it does not recognise.
            _localise.SetLocale(new System.Globalization.CultureInfo(cultureCode));
        }

        /// <summary>
        /// Switches to English, replaces the cache entry with an empty model, then deletes the
        /// stored file. Afterwards GetString finds an empty but non-null model and returns defaults
        /// without reading the file.
        /// </summary>
        public async Task Reset()
        {
            _localise.SetLocale(new System.Globalization.CultureInfo("en"));
            await ResetCache();
            await _fileSystemService.DeleteFile("Translations.json");
        }

        /// <summary>
        /// After the cache is cleared, an empty model with HasContent false is stored under the
        /// key. A later GetContent will therefore see it as lacking content and fetch the full set.
        /// </summary>
        public async Task ResetCache()
        {
            _cache.Reset();
            await _cache.GetOrAdd(_translationCacheKey, initial =>
            {
                return Task.FromResult(new TranslationModel());
            });
        }

        /// <summary>
        /// Ensures static phrases are cached first, then loads the full content when the cached
        /// model lacks it or refresh is true.
        /// </summary>
        public async Task<TranslationModel> GetContent(bool refresh = false)
        {
            var translationModel = await _cache.GetOrAdd(_translationCacheKey, _ => GetStaticFromServer());
            // A null model skips the full fetch unless refresh is true. A model with HasContent
            // true is returned as is, unless a refresh is requested.
            if ((translationModel != null && !translationModel.HasContent) || refresh)
            {
                _staticTranslation = translationModel;
                // The merged or fallback result from GetContentFromServer becomes the cached
                // entry.
                translationModel = await _cache.Add(_translationCacheKey, _ => GetContentFromServer());
            }

            return translationModel;
        }

        /// <summary>
        /// Fetches the static phrase set. When offline it returns the stored file's contents. When
        /// online, an unusable client, a 401 response or any other failure returns an empty model
        /// instead of the file.
        /// </summary>
        private async Task<TranslationModel> GetStaticFromServer()
        {
            var translation = new TranslationModel();

            if (await ActivityManager.Core.API.HttpClient.HttpService.IsConnected() == true)
            {
                // Fetch translations from server                
                var client = await _apiService.GetClient();
                if (client == null || string.IsNullOrEmpty(client.ApiUrl))
                {
                    Log.Information($"Get Static Translations failed because the client was null");
                    return translation;
                }

                var request = new TranslationRequest
                {
                    Url = string.Format("{0}/api/v3/translation/getstatic", client.ApiUrl)
                };

                var response = await HttpService.ExecuteRequest<TranslationRequest, TranslationResponse>(request, 120);
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    Log.Information($"Get Static Translations returned status code unauthorized");
                    return translation;
                }
                if (response.Success && !string.IsNullOrEmpty(response.TranslationJson))
                {
                    translation = JsonConvert.DeserializeObject<TranslationModel>(response.TranslationJson);
                    Log.Information("Get Static Translations ({0}) returned {1} phrases", translation.Client, translation.Phrase.Count);
                    // Persisting here lets Init(false) and later offline loads see the latest
                    // phrases.
                    await _fileSystemService.StoreObject("Translations.json", translation);
                    return translation;
                }
                else
                {
                    Log.Error("Get Static Translations failed with: {0}", response.ErrorMessage);
                }
            }
            else
            {
                var translationFromFile = await _fileSystemService.RetrieveObject<TranslationModel>("Translations.json");
                Log.Information("Get Translations loaded {0} phrases from file as not connected to internet", translationFromFile.Phrase.Count);
                return translationFromFile;
            }
            return translation;
        }

        private async Task<TranslationModel> GetStoredTranslations()
        {
            return await _fileSystemService.RetrieveObject<TranslationModel>("Translations.json");
        }

        /// <summary>
        /// Fetches the full phrase set from the "get" endpoint; its offline, client and 401
        /// handling match GetStaticFromServer.
        /// </summary>
        private async Task<TranslationModel> GetContentFromServer()
        {
            var translation = new TranslationModel();

            if (await ActivityManager.Core.API.HttpClient.HttpService.IsConnected() == true)
            {
                // Fetch translations from server                
                var client = await _apiService.GetClient();
                if (client == null || string.IsNullOrEmpty(client.ApiUrl))
                {
                    Log.Information($"Get Static Translations failed because the client was null");
                    return translation;
                }

                var request = new TranslationRequest
                {
                    Url = string.Format("{0}/api/v3/translation/get", client.ApiUrl)
                };

                var response = await HttpService.ExecuteRequest<TranslationRequest, TranslationResponse>(request, 120);
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    Log.Information($"Get Static Translations returned status code unauthorized");
                    return translation;
                }
                if (response.Success && !string.IsNullOrEmpty(response.TranslationJson))
                {
                    translation = JsonConvert.DeserializeObject<TranslationModel>(response.TranslationJson);
                    Log.Information("Get Translations ({0}) returned {1} phrases", translation.Client, translation.Phrase.Count);
                    // Merges by name, keeping the static phrase when both sets have it. For
                    // example, static {A, B} and full {B, C} give {A, B, C} with the static B. The
                    // cached static object itself is changed, and HasContent true stops GetContent
                    // from fetching again.
                    var existing = _staticTranslation;
                    if (existing != null)
                    {
                        List newPhrases = translation.Phrase.Where(x => !existing.Phrase.Exists(y => y.name == x.name)).ToList();
                        existing.Phrase.AddRange(newPhrases);
                        existing.HasContent = true;
                        await _fileSystemService.StoreObject("Translations.json", existing);
                        return existing;
                    }
                    else
                    {
                        // Without a captured static model, the full set is stored and returned as
                        // deserialized, with HasContent taken from the JSON or left false.
                        await _fileSystemService.StoreObject("Translations.json", translation);
                    }                    
                    return translation;
                }
                else
                {
                    Log.Error("Get Translations failed with: {0}", response.ErrorMessage);
                    // On a failed fetch the static model is kept, so the cache does not lose its
                    // phrases. If there is none, an empty model is returned and cached.
                    if (_staticTranslation != null) {
                        return _staticTranslation;
                    }
                }
            }
            else
            {
                var translationFromFile = await _fileSystemService.RetrieveObject<TranslationModel>("Translations.json");
                Log.Information("Get Translations loaded {0} phrases from file as not connected to internet", translationFromFile.Phrase.Count);
                return translationFromFile;
            }
            return translation;
        }
    }
}
