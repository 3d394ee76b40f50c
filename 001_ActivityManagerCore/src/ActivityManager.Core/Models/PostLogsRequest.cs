/*
 * Defines the POST request that carries a client id, app version, device details, username and a
 * list of byte-array attachments.
 */
using System.Collections.Generic;
using System.Net.Http.Headers;
using AnyForms.Data.Models.V3;

namespace ActivityManager.Core.Models
{
    /// <summary>The zipped logs and jobs sent to the server.</summary>
    public class PostLogsRequest : IHTTPRequest
    {
        public AuthenticationHeaderValue AuthenticationHeaderValue { get; set; }
        public string Type => "POST";
        public string Url { get; set; }
        public string ClientId { get; set; }
        public string Version { get; set; }
        public string Idiom { get; set; }
        public string Device { get; set; }
        public string Username { get; set; }
        /// <summary>
        /// Starts empty, so attachments can be added directly; each entry is one byte array.
        /// </summary>
        public List<byte[]> Attachments { get; set; } = new List<byte[]>();
    }
}
