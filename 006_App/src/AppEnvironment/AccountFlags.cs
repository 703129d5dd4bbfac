using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace AppEnvironment
{
    /// <summary>Facts about the install and the machine that the settings pages read.</summary>
    internal static class AccountFlags
    {
        /// <summary>The install folder: the one this program is in.</summary>
        internal static string GetAssemblyFolder()
        {
            return System.IO.Path.GetDirectoryName(new Uri(typeof(AccountFlags).Assembly.CodeBase).LocalPath);
        }

        /// <summary>Whether the Vista-or-later security centre is there (Windows 6.0 on); false off Windows.</summary>
        internal static bool JWrGOUnvRH()
        {
            return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6;
        }

        internal static DateTime GetEpoch()
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        }

        internal static string GetSystemDescription()
        {
            return Environment.OSVersion.VersionString + ", " + Environment.ProcessorCount + " CPU";
        }

        /// <summary>When this program started.</summary>
        internal static DateTime GetStartTime()
        {
            return Process.GetCurrentProcess().StartTime;
        }

        internal static string GetUserAgent()
        {
            return "Mozilla/5.0 (" + Environment.OSVersion.VersionString + ") SettingsManager/" + Application.ProductVersion;
        }
    }
}
