namespace ActivityManager.Core.InternalServices.Archive
{
    /// <summary>A file of a downloaded jobs zip: its name, bytes and the job folder it belongs to.</summary>
    public class ZippedFileItem
    {
        public string Filename { get; set; }
        public byte[] Data { get; set; }
        public string JobId { get; set; }
    }
}
