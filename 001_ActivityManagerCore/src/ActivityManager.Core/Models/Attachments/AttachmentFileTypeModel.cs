/*
 * Maps one integer activity type to a list of file type strings.
 */
using System.Collections.Generic;

namespace ActivityManager.Core.Models.Attachments
{
    public class AttachmentFileTypeModel
	{
		public int ActivityType { get; set; }
		public List<string> FileTypes { get; set; }

		public AttachmentFileTypeModel() { }
	}
}
