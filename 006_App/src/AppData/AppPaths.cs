using System;
using System.Collections.Generic;
using System.IO;

namespace AppData
{
    /// <summary>
    /// Where the capture areas by host are kept (AreasByHosts.xml in the product's data folder), and
    /// the hosts that get a default area (value CaptureHosts of the settings key).
    /// </summary>
    internal static class AppPaths
    {
        private static readonly string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ValnoTo");

        /// <summary>Whether areas can be kept: the data folder is there.</summary>
        internal static bool Active
        {
            get { return Directory.Exists(folder); }
        }

        /// <summary>Whether areas were kept before; until then the defaults win over what the user set.</summary>
        internal static bool IsReady()
        {
            return File.Exists(GetCacheFolder());
        }

        internal static IEnumerable<string> GetLabels()
        {
            return HtkJSeBvm6As3dyZ716.SettingsStore.GetValue(ResourceStrings.StringTable.Get(12332), "CaptureHosts", new string[0]);
        }

        /// <summary>The file of the areas.</summary>
        internal static string GetCacheFolder()
        {
            return Path.Combine(folder, "AreasByHosts.xml");
        }
    }
}
