/*
 * Carries a client's name, ids, languages and the base and configuration addresses as a response
 * type, adding these fields to BaseResponse.
 */
using System.Collections.Generic;
using ActivityManager.Core.API.HttpClient.Model;
using ActivityManager.Core.Models.Translation;

namespace ActivityManager.Core.Models
{
    public class ClientResponse : BaseResponse
    {
        public string ClientName { get; set; }
        public List<LanguageModel> Languages { get; set; }
        public bool ShowLanguages { get; set; }
        public string RoleName { get; set; }
        public string ClientConfigurationUrl { get; set; }
        public string ClientId { get; set; }
        public string ClientBaseUrl { get; set; }
    }
}
