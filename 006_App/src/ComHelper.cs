using System;

/// <summary>Whether COM (and the Windows shell and WinInet behind it) can be used: on Windows only.</summary>
internal static class ComHelper
{
    internal static bool IsAvailable()
    {
        return Environment.OSVersion.Platform == PlatformID.Win32NT;
    }

    internal static bool IsComAvailable() { return IsAvailable(); }
}
