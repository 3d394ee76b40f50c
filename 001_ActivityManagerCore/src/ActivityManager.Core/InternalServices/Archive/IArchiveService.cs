/*
 * Adds named streams to a log archive and expands an archive stream into either a name-to-bytes
 * map or an item list.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace ActivityManager.Core.InternalServices.Archive
{
	public interface IArchiveService
	{
        Task AddFileToLogArchive(string Name, Stream File);
        Task<Dictionary<string, byte[]>> ExpandArchive(Stream Archive);
        Task<List<ZippedFileItem>> UnzipArchive(Stream Archive);
	}
}
