using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace WelsaRio
{
    /// <summary>
    /// Launcher that finds SettingsManager.exe and starts it with this program's arguments, then
    /// exits without waiting.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Builds the path to the SettingsManager executable and returns true if the file exists.
        /// </summary>
        /// <param name="parentDir">The directory containing SettingsManager.exe</param>
        /// <param name="settingsManager">The path to SettingsManager.exe</param>
        /// <returns>true if the file exists, false otherwise.</returns>
        static Boolean buildSMPath(String parentDir, out String settingsManager)
        {
            // An unset environment variable yields null, and Path.Combine throws on null, so a
            // missing folder counts as not found.
            if (String.IsNullOrEmpty(parentDir))
            {
                settingsManager = null;
                return false;
            }
            settingsManager = Path.Combine(parentDir, "SettingsManager.exe");
            return File.Exists(settingsManager);
        }


        static void Main(string[] args)
        {
            try 
            {
                //check home directory first, then VALNOTO environment variable, then Program Files\ValnoTo
                String homeDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                String settingsManager;

                // The first folder that holds the file wins, so a copy beside this program
                // overrides the environment variable and the install folder.
                if (!buildSMPath(homeDir, out settingsManager))
                {
                    homeDir = Environment.GetEnvironmentVariable("VALNOTO");
                    if (!buildSMPath(homeDir, out settingsManager))
                    {
                        homeDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "ValnoTo");
                        if (!buildSMPath(homeDir, out settingsManager))
                        {
                            throw new ApplicationException("Unable to find SettingsManager.exe");
                        }
                    }
                }

                //got a valid settings manager application path, try to launch it
                ProcessStartInfo smProcessInfo = new ProcessStartInfo(settingsManager);
                if (args != null && args.Length > 0)
                {
                    smProcessInfo.Arguments = String.Join(" ",args);
                }    
                // Disposing only releases this process's handle; the started tool keeps running
                // after the launcher exits.
                Process.Start(smProcessInfo).Dispose();
            }
            catch 
            {
                // Every failure, including the not-found exception above, ends in this one
                // message.
                MessageBox.Show("Failed launching SettingsManager.exe");
            }
        }//end main
    }
}
