using System;
using System.IO;

namespace ToolsCsharp
{
    /// <summary>
    /// Appends one line per message (time, type, text) to WeldeTor.log beside WeldeTor.dll. A
    /// failure to write is swallowed, so logging never breaks the caller.
    /// </summary>
    public static class Log
    {
        private static Object _thisLock = new Object();
        private static string _path;

        public static void logMessage(string type, string msg)
        {
            try
            {
                lock (_thisLock)
                {
                    if (_path == null)
                    {
                        _path = Path.Combine(Path.GetDirectoryName(typeof(Log).Assembly.Location), "WeldeTor.log");
                    }
                    // Opened for each line and shared, so several processes can append to it.
                    using (StreamWriter sw = new StreamWriter(new FileStream(_path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite)))
                    {
                        sw.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + type + "] " + ("" + msg).Replace("\r", "").Replace("\n", " | "));
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public static void logException(string msg, Exception e)
        {
            logMessage("EXCEPTION", msg + " : " + e);
        }

        public static void logError(string msg)
        {
            logMessage("ERROR", msg);
        }

        public static void INOUT(string msg)
        {
            logMessage("INOUT", msg);
        }

        public static void DBG(string msg)
        {
            logMessage("DBG", msg);
        }

        public static void LOGINFO(string msg, string file, int line)
        {
            logMessage("INFO", msg + " (" + file + ":" + line + ")");
        }
    }
}
