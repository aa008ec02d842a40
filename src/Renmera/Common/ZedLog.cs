using System;
using System.IO;
using System.Text;
using System.Threading;

namespace Renmera.Common
{
    /// <summary>
    /// Kinds of log line. ERROR is the same value as Error (both spellings are used).
    /// </summary>
    public enum LogCategory
    {
        Error,
        ERROR = Error,
        Debug,
        Exception,
        Information,
        MethodTrace,
        Application,
        SERVICE_CALLS,
        PCEHR_TRANSACTIONS
    }

    /// <summary>
    /// Thread-safe log file. It opens itself on first use: the file is the ini's [Log] LogFile
    /// (a relative path is taken from the exe's folder), or RenleRio.log beside the exe when that is
    /// empty. After StopLogging only ForceLog still writes.
    /// </summary>
    public static class ZedLog
    {
        private static readonly object lockvar = new object();
        private static string _logFile;
        private static StreamWriter _writer;
        private static bool _stopped;
        private static int _fileCount;

        public static void Log(string message)
        {
            Log(LogCategory.Information, message);
        }

        public static void Log(LogCategory category, string message)
        {
            Write(category, message, false);
        }

        public static void LogError(string message)
        {
            Write(LogCategory.Error, message, false);
        }

        public static void LogError(Exception ex, string message)
        {
            Write(LogCategory.Error, message + (ex == null ? "" : Environment.NewLine + ex), false);
        }

        /// <summary>
        /// Writes whatever the state, also after StopLogging.
        /// </summary>
        public static void ForceLog(string message)
        {
            Write(LogCategory.Application, message, true);
        }

        /// <summary>
        /// Keeps the bytes as a file beside the log (".zip" when they are a zip archive) and logs
        /// its name.
        /// </summary>
        public static void LogAsFile(byte[] data)
        {
            if (data == null)
                return;
            string path;
            lock (lockvar)
            {
                if (_stopped)
                    return;
                string log = LogFilePath();
                path = Path.Combine(Path.GetDirectoryName(log), Path.GetFileNameWithoutExtension(log) + "_" +
                    DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + "_" + (++_fileCount) + (Compression.IsZip(data) ? ".zip" : ".bin"));
                try
                {
                    File.WriteAllBytes(path, data);
                }
                catch (Exception ex)
                {
                    path = "(not written: " + ex.Message + ")";
                }
            }
            Log(LogCategory.Debug, "LogAsFile " + data.Length + " bytes: " + path);
        }

        /// <summary>
        /// Flushes and closes the file; later Log calls are dropped.
        /// </summary>
        public static void StopLogging()
        {
            lock (lockvar)
            {
                _stopped = true;
                CloseWriter();
            }
        }

        private static string LogFilePath()
        {
            if (_logFile == null)
            {
                string file = "";
                try
                {
                    file = IniFileUtils.GetIniSetting(Utils.GetOfficeAppServerIni(), "Log", "LogFile", "");
                }
                catch
                {
                    // no ini: the default below
                }
                _logFile = Path.Combine(Utils.GetExeFolder(), file.Length > 0 ? file : "RenleRio.log");
            }
            return _logFile;
        }

        private static void Write(LogCategory category, string message, bool force)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + Thread.CurrentThread.ManagedThreadId + "] " +
                          category + ": " + message;
            lock (lockvar)
            {
                if (_stopped && !force)
                    return;
                try
                {
                    if (_writer == null)
                    {
                        string path = LogFilePath();
                        Directory.CreateDirectory(Path.GetDirectoryName(path));
                        _writer = new StreamWriter(new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete), new UTF8Encoding(false));
                        _writer.AutoFlush = true;
                    }
                    _writer.WriteLine(line);
                    if (_stopped)
                        CloseWriter();
                }
                catch
                {
                    // Logging never breaks the caller.
                    CloseWriter();
                }
            }
        }

        private static void CloseWriter()
        {
            try
            {
                if (_writer != null)
                    _writer.Dispose();
            }
            catch
            {
            }
            _writer = null;
        }
    }
}
