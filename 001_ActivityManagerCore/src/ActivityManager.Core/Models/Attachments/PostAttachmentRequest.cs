/*
 * Describes an HTTP POST that uploads an attachment, given as a URL, an authentication header and
 * the AttachmentModel to send.
 */
using AnyForms.Data.Models.V3;
using System.Net.Http.Headers;


namespace ActivityManager.Core.Models.Attachments
{
    public class PostAttachmentRequest : IHTTPAttachmentRequest, IHTTPRequest
    {
        public AuthenticationHeaderValue AuthenticationHeaderValue { get; set; }
        public string Type { get { return "POST"; } }
        public string Url { get; set; }
        public AttachmentModel Attachment { get; set; }
        /// <summary>
        /// This is null whenever Attachment is null, because of the null-conditional access.
        /// </summary>
        public string FilePath => Attachment?.Path;
    }
}
