using System;
using System.Security.Principal;

namespace SpeedTestApp
{
    internal enum PlatformFeature
    {
        ManagedInstall,
        RestrictedAccount
    }

    /// <summary>Windows states that keep the user from installing an update; none holds off Windows.</summary>
    internal static class PlatformChecks
    {
        internal static bool IsActive(PlatformFeature feature)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return false;
            return feature == PlatformFeature.RestrictedAccount && !new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
