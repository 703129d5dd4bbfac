// Stand-in: the environment of the script plug-ins' engine. Which engine runs the scripts is not
// known from the tree, so none is invented; the environment knows its folder and which scripts
// are not to be loaded.
using System.IO;

namespace ScriptServices
{
    internal class ScriptEnvironment
    {
        private static readonly ScriptEnvironment instance = new ScriptEnvironment();

        internal static ScriptEnvironment GetInstance()
        {
            return instance;
        }

        /// <summary>The scripts' subfolder of the plug-in folder, where the plug-in page installs them.</summary>
        internal string GetScriptFolder()
        {
            return Path.Combine(PluginLoading.PluginManager.GetInstance().GetPluginFolder(), ResourceStrings.StringTable.Get(95152));
        }

        /// <summary>Whether the script is known bad, as a plug-in file is after a crash; such a script is skipped.</summary>
        internal bool IsQuarantined(string path)
        {
            return PluginLoading.PluginManager.GetInstance().IsQuarantined(path);
        }

        /// <summary>Without an engine there are no compiled scripts to purge.</summary>
        internal void PurgeFolders()
        {
        }

        /// <summary>Without an engine there are no engine files to clean up.</summary>
        internal void CleanFolders()
        {
        }
    }
}
