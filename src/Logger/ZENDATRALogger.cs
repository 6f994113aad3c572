/*
 * Writes timestamped debug messages to a log file under the Plugins folder, resolved through
 * nopCommerce's file provider. The constructor builds the file name from PluginLog.SystemName and
 * fixes the path once. LogMessageAsync appends only when debug output is enabled, and deletes the
 * file first once it passes 10 MB. Every file operation swallows its exceptions, so logging never
 * throws to the caller.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Nop.Core.Infrastructure;

namespace MelveVo.Plugin.Misc.MetaTagManager.Logger
{
    public class ZENDATRALogger
    {
        private readonly INopFileProvider _fileProvider;
        private readonly bool _showDebugInfo;
        private string _logFileName;
        private string _logFilePath;

        /// <summary>
        /// With showDebugInfo false, only LogMessageAsync becomes a no-op; clearing and reading the
        /// file still work.
        /// </summary>
        public ZENDATRALogger(bool showDebugInfo = false)
        {
            _showDebugInfo = showDebugInfo;
            _logFileName = PluginLog.SystemName;
            _logFileName = _logFileName.Replace(" ", "_");

            // Falls back to a fixed name so the path never becomes just ".log".
            if (_logFileName.Length == 0)
            {
                _logFileName = "ZENDATRALog";
            }

            _fileProvider = EngineContext.Current.Resolve<INopFileProvider>();
            _logFilePath = _fileProvider.MapPath(@"~/Plugins/" + _logFileName + ".log");
        }

        public async Task LogMessageAsync(string message)
        {
            try
            {
                if (!_showDebugInfo)
                {
                    return;
                }

                message = $"{DateTime.Now.ToString("u")} {Environment.NewLine}{message}";

                try
                {
                    // The limit is 10 × 1024 × 1024 = 10,485,760 bytes; a larger file is deleted
                    // whole, so the write below starts a fresh file rather than trimming the old
                    // one.
                    if (_fileProvider.FileExists(_logFilePath) && (_fileProvider.FileLength(_logFilePath) > 10 * 1024 * 1024))
                    {
                        _fileProvider.DeleteFile(_logFilePath);
                    }
                }
                catch {}

                // Append mode creates the file if it is missing; FileShare.Read lets other handles
                // read the log during the write.
                using var fs = new FileStream(_logFilePath, FileMode.Append, FileAccess.Write, FileShare.Read);
                using var sw = new StreamWriter(fs);
                await sw.WriteLineAsync(message);
            }
            catch
            {
            }
        }
        public void ClearLogFile()
        {
            try
            {
                if (_fileProvider.FileExists(_logFilePath))
                {
                    _fileProvider.DeleteFile(_logFilePath);
                }
            }
            catch { }
        }
        public string GetFileName() => _fileProvider.GetFileName(_logFilePath);
        public string GetLogFilePath() => _logFilePath;
        /// <summary>
        /// A missing file and a failed read both return null, so callers cannot tell them apart.
        /// </summary>
        public async Task<byte[]?> ReadAllBytesAsync()
        {
            if (!_fileProvider.FileExists(_logFilePath))
            {
                return null;
            }
            try
            {
                return await _fileProvider.ReadAllBytesAsync(_logFilePath);
            }
            catch
            {
                return null;
            }
        }
    }
}
