using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using AbLog.Interfaces;

namespace AbLog
{
    /// <summary>
    /// Appends one line per entry to a text file; calls from several threads are serialized.
    /// A failed write goes to the trace instead and never reaches the caller.
    /// </summary>
    internal class FileLog : IAbLog
    {
        private readonly object _lock = new object();
        private readonly string _filePath;

        public FileLog(string filePath)
        {
            _filePath = filePath;
        }

        public void Debug(string message)
        {
            Write("DEBUG", message);
        }

        public void Info(string message)
        {
            Write("INFO", message);
        }

        public void Error(string message)
        {
            Write("ERROR", message);
        }

        public void Error(string message, Exception exception)
        {
            Write("ERROR", message + Environment.NewLine + exception);
        }

        public void Fatal(string message)
        {
            Write("FATAL", message);
        }

        private void Write(string level, string message)
        {
            // Formatted outside the lock to keep the lock short. Invariant culture keeps the time
            // pattern the same on every system.
            string line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}",
                DateTime.Now, level, message, Environment.NewLine);
            // The lock belongs to this instance. Two FileLog objects on one path do not wait for
            // each other.
            lock (_lock)
            {
                try
                {
                    // Creates the folder again if it was removed meanwhile. This does nothing when
                    // the folder exists.
                    Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
                    File.AppendAllText(_filePath, line);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    // The whole line goes to the trace, so the entry's text is kept somewhere.
                    Trace.TraceError("Log file not writable ({0}): {1}", e.Message, line);
                }
            }
        }
    }
}
