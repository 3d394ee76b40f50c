/*
 * Maps a file extension to its MIME type from a fixed table; anything not in the table gives
 * application/octet-stream.
 */
using System.Collections.Generic;

namespace ActivityManager.Core.InternalServices.Helpers
{
    /// <summary>The MIME type of a file extension, for the file picker's Android filter.</summary>
    public static class MimeTypeMappings
    {
        private static readonly Dictionary<string, string> Mappings = new Dictionary<string, string>
        {
            { "pdf", "application/pdf" },
            { "doc", "application/msword" },
            { "docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document" },
            { "xls", "application/vnd.ms-excel" },
            { "xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" },
            { "ppt", "application/vnd.ms-powerpoint" },
            { "jpg", "image/jpeg" },
            { "jpeg", "image/jpeg" },
            { "png", "image/png" },
            { "gif", "image/gif" },
            { "bmp", "image/bmp" }
        };

        public static string GetMimeType(string extension)
        {
            // Null becomes empty, and the leading dot and upper case are dropped, so ".PDF" and
            // "pdf" both give application/pdf; an empty extension gives the fallback.
            extension = (extension ?? string.Empty).TrimStart('.').ToLowerInvariant();
            return Mappings.TryGetValue(extension, out var mimeType) ? mimeType : "application/octet-stream";
        }
    }
}
