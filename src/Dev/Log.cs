using System;
using System.IO;

namespace Dev
{
    /// <summary>
    /// Trace log: both calls append to one file in the working folder; ToFile writes its text as
    /// a line, ToFileAppend adds its text to the current line.
    /// </summary>
    public class Log
    {
        private static string _fileName = "Dev.log";
        private static object _lockObj = new object();

        public static void ToFile(string str)
        {
            ToFileAppend(str + Environment.NewLine);
        }

        public static void ToFileAppend(string str)
        {
            lock (_lockObj)
            {
                File.AppendAllText(_fileName, str);
            }
        }
    }
}
