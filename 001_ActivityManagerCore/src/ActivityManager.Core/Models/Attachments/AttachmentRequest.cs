/*
 * Describes an HTTP GET for an attachment as a URL plus an authentication header; the method
 * string is fixed.
 */
using AnyForms.Data.Models.V3;
using System.Net.Http.Headers;

namespace ActivityManager.Core.Models.Attachments
{
    public class AttachmentRequest : IHTTPRequest
    {
        public AuthenticationHeaderValue AuthenticationHeaderValue { get; set; }
        public string Type { get { return "GET"; } }
        public string Url { get; set; }
    }
}
