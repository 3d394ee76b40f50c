/*
 * Lists, reads and streams log files by name, gets and sets the Serilog event level, and sends the
 * logs for a client, where passing the stored login is optional.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using ActivityManager.Core.Models;
using ActivityManager.Core.Models.Login;
using Serilog.Events;

namespace ActivityManager.Core.InternalServices.Logs
{
    public interface ILogReaderService
    {
        Task<ICollection<string>> AvailableLogFiles();
        Task<string> ReadFile(string FileName);
        Task<Stream> GetFileStream(string FileName);
        void SetLogLevel(LogEventLevel Level);
        LogEventLevel GetCurrentLogLevel();
        Task<bool> SendLogs(ClientModel client, StoredLogin login = null);
    }
}
