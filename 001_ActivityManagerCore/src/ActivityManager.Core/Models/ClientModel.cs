/*
 * Describes one client entry: its ids, names, API address, role, environment, claims provider and
 * languages. The class has no logic.
 */
using System.Collections.Generic;
using ActivityManager.Core.Models.Translation;

namespace ActivityManager.Core.Models
{
    /// <summary>A client of the clients list (Clients.json).</summary>
    public class ClientModel
    {
        public string ClientId { get; set; }
        public string ClientName { get; set; }
        public string AMClientName { get; set; }
        public string ApiUrl { get; set; }
        public string RoleName { get; set; }
        public string Environment { get; set; }
        public string ClaimsProvider { get; set; }
        /// <summary>
        /// Not initialised, so it is null unless the source supplies it.
        /// </summary>
        public List<LanguageModel> Languages { get; set; }
        public bool ShowLanguages { get; set; }
    }
}
