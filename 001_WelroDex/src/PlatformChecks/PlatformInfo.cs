using System;

namespace PlatformChecks
{
    internal static class PlatformInfo
    {
        /// <summary>WinInet exists only on Windows; elsewhere the managed client is used.</summary>
        internal static bool CanUseWinInet()
        {
            return Environment.OSVersion.Platform == PlatformID.Win32NT;
        }
    }
}
