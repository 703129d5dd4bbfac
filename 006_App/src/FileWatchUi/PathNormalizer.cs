using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace FileWatchUi
{
    /// <summary>A path on a mapped network drive as its UNC path (\\server\share\...), which the server can reach.</summary>
    internal static class PathNormalizer
    {
        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetGetConnection(string localName, StringBuilder remoteName, ref int length);

        /// <summary>Windows only: elsewhere, and for any path not on a mapped drive, the path comes back as it is.</summary>
        internal static string Normalize(string path)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT || path.Length < 2 || path[1] != ':')
                return path;
            int length = 512;
            var remote = new StringBuilder(length);
            if (WNetGetConnection(path.Substring(0, 2), remote, ref length) != 0)
                return path;
            return Path.Combine(remote.ToString(), path.Substring(2).TrimStart('\\'));
        }
    }
}
