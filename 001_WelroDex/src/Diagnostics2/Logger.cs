using System;
using System.Globalization;
using System.IO;

namespace Diagnostics2
{
    /// <summary>Appends time-stamped lines to the product's log, server.log in its data folder; never throws.</summary>
    internal static class Logger
    {
        private static readonly string logFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ValnoTo", "server.log");

        internal static void Write2(string message)
        {
            Write("WELRODEX", message);
        }

        /// <summary>A line marked with the part that writes it.</summary>
        internal static void Write(string part, string message)
        {
            try
            {
                File.AppendAllText(logFile, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture) + " <" + part + "> " + message + Environment.NewLine);
            }
            catch (Exception)
            {
            }
        }
    }
}
