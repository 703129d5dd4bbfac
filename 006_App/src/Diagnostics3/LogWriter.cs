using System;
using System.Globalization;
using System.IO;

namespace Diagnostics3
{
    /// <summary>Appends time-stamped lines to the product's log, server.log in its data folder; never throws.</summary>
    internal static class LogWriter
    {
        private static readonly string logFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ValnoTo", "server.log");

        internal static void Write(string message)
        {
            try
            {
                File.AppendAllText(logFile, DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture) + " <SETTINGS> " + message + Environment.NewLine);
            }
            catch (Exception)
            {
            }
        }
    }
}
