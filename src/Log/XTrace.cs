/*
 * Each call appends one line stamped with local time, creating the file if needed and opening it
 * anew every time.
 */
namespace JALDERO.Log
{
    using System;
    using System.IO;

    /// <summary>
    /// 程序的日志文件 XTrace.log（在程序目录下）
    /// </summary>
    public static class XTrace
    {
        public static void WriteLine(string msg)
        {
            File.AppendAllText(Path.Combine(AppContext.BaseDirectory, "XTrace.log"),
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + msg + Environment.NewLine);
        }
    }
}
