/*
 * Carries a single file name for an attachment response.
 */
namespace ActivityManager.Core.Models.Attachments
{
    public class AttachmentResponse
    {
        public string Filename { get; set; }
    }
}
