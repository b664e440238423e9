/*
 * Appends timestamped error entries to a text file in the application's base directory, and one
 * static lock serializes the writes so that concurrent callers don't interleave their entries.
 */
using System;
using System.IO;

namespace Talnevan.Search.Utility
{
    public class LogInfo
    {
        private static readonly object mPadLock = new object();

        private static void LogInfoError(string pInfo, string pPath)
        {
            lock (mPadLock)
            {
                // Append mode creates the file if it is absent. Each entry is a date line, the
                // message and a blank separator line.
                using (TextWriter lTW = new StreamWriter(pPath, true))
                {
                    lTW.WriteLine("Fecha: " + DateTime.Now);
                    lTW.WriteLine(pInfo);
                    lTW.WriteLine("");
                }
            }
        }

        public static void LogInfoError(String pInfo)
        {
            string Path = AppDomain.CurrentDomain.BaseDirectory + @"\LogErroresImportacion.txt";
            LogInfoError(pInfo, Path);
        }
    }
}
