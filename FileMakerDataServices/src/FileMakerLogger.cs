/*
 * Appends timestamped, tab-separated lines to a log file whose path the static constructor sets to
 * gateway.log beside the entry assembly; the setter can redirect it.
 */
using System;
using System.IO;
using System.Reflection;

namespace FileMakerDataServices
{
    public class FileMakerLogger
    {
        private const string LOG_FILENAME = "gateway.log";
        private static string LogFilePath;
        private static readonly object LogLock = new object();

        public static string logFilePath
        {
            set { LogFilePath = value; }
            get { return LogFilePath; }
        }

        static FileMakerLogger()
        {
            logFilePath = getApplicationPath() + @"\" + LOG_FILENAME;
        }

        private static string getApplicationPath()
        {
            return Path.GetDirectoryName( Assembly.GetEntryAssembly().Location );
        }

        public static void logEntry( string pLine )
        {
            getApplicationPath();
            // The shared lock serializes appends from threads in this process.
            lock ( LogLock )
                File.AppendAllText( logFilePath, DateTime.Now.ToString() + "\t" + pLine + Environment.NewLine );
        }
    }
}
