/*
 * Appends timestamped lines to a log file named by the caller, and one shared lock stops threads
 * in this process from writing at the same time.
 */
using System;
using System.IO;

namespace RenameCyvebexFFExist {
    public class Logger {
        // ----------------------------------------------------------------
        /// <summary>Logger</summary>
        // ----------------------------------------------------------------
        public Logger() {
        }

        protected static readonly object monitor = new object();

        /// <summary>
        /// Adds the log entry.
        /// </summary>
        public static void addLogEntry(string strLogFile, string strEntry) {
            System.Threading.Monitor.Enter(monitor);
            try {
                TextWriter tw = TextWriter.Synchronized(File.AppendText(strLogFile));

                // Each line reads as the local short date, a space, the long time, a colon and
                // then the entry.
                tw.WriteLine(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + ": " + strEntry);
                tw.Close();
            }
            catch {
            }
            // The empty catch absorbs every open or write failure, so control always reaches this
            // release and the lock is never left held.
            System.Threading.Monitor.Exit(monitor);
        }
    }
}
