using System;
using System.IO;

namespace WELVINIA.Infrastructure.Utilities
{
    /// <summary>
    /// The program's log file, WELVINIA.log beside the executable.
    /// </summary>
    public static class Logger
    {
        private static readonly object lockObject = new object();

        /// <summary>
        /// Appends a line: time, kind, source and message.
        /// </summary>
        public static void WriteLogFile(MessageType type, string source, string message)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WELVINIA.log");
            string line = string.Format("{0:yyyy/MM/dd HH:mm:ss.fff} [{1}] {2}: {3}", DateTime.Now, type, source, message);
            lock (lockObject)
            {
                File.AppendAllText(path, line + Environment.NewLine);
            }
        }
    }
}
