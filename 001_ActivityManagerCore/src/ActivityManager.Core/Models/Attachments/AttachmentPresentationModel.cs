/*
 * Holds one attachment's name, path, raw bytes and display details. None of its properties raise
 * change notices, so values changed after binding do not reach the view.
 */
using System;
using Xamarin.Forms;

namespace ActivityManager.Core.Models.Attachments
{
    /// <summary>An attachment as the appendices list shows it.</summary>
    public class AttachmentPresentationModel : BaseModel
    {
        /// <summary>
        /// Leaves every member at its default: Data and FileName null, AttachmentId Guid.Empty.
        /// </summary>
        public AttachmentPresentationModel() { }

        public AttachmentPresentationModel(string fileName, string path, byte[] data, Guid attachmentId, bool isUserAdded, FontAwesomeIcon icon)
        {
            FileName = fileName;
            Path = path;
            Data = data;
            AttachmentId = attachmentId;
            IsUserAdded = isUserAdded;
            Icon = icon;
        }

        public Guid AttachmentId { get; set; }
        public string FileName { get; set; }
        public string Path { get; set; }
        public byte[] Data { get; set; }
        public bool IsUserAdded { get; set; }
        /// <summary>
        /// The constructors never set this flag, so it starts false.
        /// </summary>
        public bool HasPushedToServer { get; set; }
        public FontAwesomeIcon Icon { get; set; }
        public Color CircleColor { get; set; }
    }
}
