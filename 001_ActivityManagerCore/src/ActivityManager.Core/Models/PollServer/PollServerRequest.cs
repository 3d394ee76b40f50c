/*
 * GET request description for IHTTPRequest. The verb is fixed, and the caller supplies the URL and
 * the authentication header.
 */
using System.Net.Http.Headers;
namespace ActivityManager.Core.Models.PollServer
{
    public class PollServerRequest : AnyForms.Data.Models.V3.IHTTPRequest
    {
        public string Type => "GET";

        public string Url { get; set; }

        public AuthenticationHeaderValue AuthenticationHeaderValue {get;set;}
    }
}
