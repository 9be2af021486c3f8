using System;
using System.IO;
using System.Reflection;
using AbLog.Interfaces;

namespace AbLog
{
    /// <summary>
    /// The process-wide log. Its entries go to a file in the program's data folder
    /// (%AppData%\&lt;program&gt;\&lt;program&gt;.log).
    /// </summary>
    public class Log
    {
        private static readonly IAbLog _instance = new FileLog(DefaultLogFilePath());

        /// <summary>
        /// The log the program writes to.
        /// </summary>
        public static IAbLog Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Writes an error with its exception to <see cref="Instance"/>.
        /// </summary>
        public static void Error(string message, Exception exception)
        {
            Instance.Error(message, exception);
        }

        private static string DefaultLogFilePath()
        {
            Assembly entryAssembly = Assembly.GetEntryAssembly();
            string programName = entryAssembly != null ? entryAssembly.GetName().Name : "AbLog";
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), programName);
            return Path.Combine(folder, programName + ".log");
        }
    }
}
