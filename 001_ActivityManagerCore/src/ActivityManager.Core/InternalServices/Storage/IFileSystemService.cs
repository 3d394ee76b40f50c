/*
 * Gives access to local storage in two groups: generic objects stored and retrieved by name, with
 * file deletion, delete-all and per-client initialisation, and JSON, byte and text files addressed
 * by a file name plus folder segments. Path segments are params arrays, so a caller may pass any
 * number of them, or none.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ActivityManager.Core.InternalServices.Storage
{
    public interface IFileSystemService
    {
        #region Fast Objects

        Task<T> RetrieveObject<T>(string name);
        Task StoreObject<T>(string dataName, T Data);
        Task<long> DeleteFile(string FileName, params string[] Path);
        Task DeleteAll();
        Task Initialisation(string ClientId);
        #endregion

        #region File Under System

        Task<T> ReadFileJson<T>(string FileName, params string[] Path);
        Task WriteFileJson<T>(T Data, string FileName, params string[] Path);
        Task<byte[]> ReadFileBytes(string FileName, params string[] Path);
        /// <summary>
        /// Unlike the other writers, this one returns a byte array instead of a plain Task.
        /// </summary>
        Task<byte[]> WriteFileBytes(byte[] Data, string FileName, params string[] Path);
        Task<string> ReadFileText(string FileName, params string[] Path);
        Task WriteFileText(string Data, string FileName, params string[] Path);

        Task<string> NavigatePath(params string[] Path);

        Task<string> NavigateFullPath(string fileName, params string[] Path);

        Task<IEnumerable<string>> GetFiles(params string[] Path);

        /// <summary>
        /// A leading bool selects this overload; a call that passes only strings, such as
        /// GetFiles("A", "B"), binds to the one above because a string cannot convert to bool.
        /// </summary>
        Task<IEnumerable<string>> GetFiles(bool includeSubdirectories = false, params string[] Path);
        Task<IEnumerable<string>> GetDirectories(params string[] Path);
        #endregion
    }
}
