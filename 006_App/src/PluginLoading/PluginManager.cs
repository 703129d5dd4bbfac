using System;
using System.Collections.Generic;
using System.IO;

namespace PluginLoading
{
    /// <summary>The plug-in folder, and the plug-in files that crashed and are not loaded again while the program runs.</summary>
    internal class PluginManager
    {
        private static readonly PluginManager instance = new PluginManager();

        private readonly List<string> quarantined = new List<string>();

        internal static PluginManager GetInstance()
        {
            return instance;
        }

        /// <summary>The folder the plug-in page installs into.</summary>
        internal string GetPluginFolder()
        {
            return Path.Combine(AppEnvironment.AccountFlags.GetAssemblyFolder(), ResourceStrings.StringTable.Get(95040));
        }

        internal bool IsQuarantined(string path)
        {
            lock (quarantined)
            {
                return quarantined.Contains(Path.GetFullPath(path));
            }
        }

        internal void SetQuarantined(string path, bool quarantine)
        {
            lock (quarantined)
            {
                quarantined.Remove(Path.GetFullPath(path));
                if (quarantine)
                {
                    quarantined.Add(Path.GetFullPath(path));
                }
            }
        }
    }
}
