using System;
using System.IO;

namespace evranex.com.utils
{
    /// <summary>
    /// Appends dated entries to the log file while logging is on (WriteLog not 0).
    /// </summary>
    public static class HandleException
    {
        private static readonly object _objLock = new object();

        public static void ExceptionLogging(string strLogFile, string strMessage, string strStackTrace, int iWriteLog)
        {
            if (iWriteLog == 0)
            {
                return;
            }
            try
            {
                lock (_objLock)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(strLogFile));
                    File.AppendAllText(strLogFile, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + " : " + strMessage + Environment.NewLine + strStackTrace + Environment.NewLine);
                }
            }
            catch
            {
                // Logging is called from catch blocks; a log that cannot be written must not throw there.
            }
        }
    }
}
