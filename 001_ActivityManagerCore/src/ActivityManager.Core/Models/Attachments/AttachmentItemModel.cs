/*
 * Keeps an attachment's name, file name, raw bytes and FontAwesomeIcon in private fields, all set
 * once by the constructor.
 */
namespace ActivityManager.Core.Models.Attachments
{
    internal class AttachmentItemModel
    {

        private string name;
        
        private string fileName;
        
        private byte[] dataArray;
        
        private FontAwesomeIcon icon;


        /// <summary>
        /// The array is stored by reference, so later changes to the caller's array show through
        /// here.
        /// </summary>
        public AttachmentItemModel(string name, string fileName, byte[] dataArray, FontAwesomeIcon icon)
        {
            this.name = name;
            this.fileName = fileName;
            this.dataArray = dataArray;
            this.icon = icon;
        }
    }
}
