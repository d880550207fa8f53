/*
 * Appends timestamped exception lines to a per-day file in a Log folder beside the executable. One
 * lock serialises the writes, and the empty catch swallows every failure, so logging never throws
 * to its caller.
 */
using System;
using System.IO;

namespace Privonex.Startup.Log
{
    /// <summary>
    /// 日志
    /// </summary>
    public static class MyLog
    {
        static readonly object mLock = new object();

        public static void Log(Exception ex)
        {
            Log(string.Empty, ex);
        }

        /// <summary>
        /// 追加一行日志到程序目录下 Log 文件夹中的当日文件
        /// </summary>
        public static void Log(string aMessage, Exception ex)
        {
            try
            {
                string _Folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
                string _Line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {aMessage} {ex}{Environment.NewLine}";
                lock (mLock)
                {
                    Directory.CreateDirectory(_Folder);
                    // The date is read again here, so a line stamped just before midnight can land
                    // in the next day's file.
                    File.AppendAllText(Path.Combine(_Folder, DateTime.Now.ToString("yyyy-MM-dd") + ".log"), _Line);
                }
            }
            catch { }
        }
    }
}
