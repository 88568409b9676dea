using System;
using System.IO;

namespace BrateNex
{
    public class SimpleLog
    {
        /// <summary>
        /// Appends the time and the exception to the log file beside the executable.
        /// </summary>
        public static void Log(Exception ex)
        {
            File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BrateNex.log"), DateTime.Now + " " + ex + Environment.NewLine);
        }
    }
}
