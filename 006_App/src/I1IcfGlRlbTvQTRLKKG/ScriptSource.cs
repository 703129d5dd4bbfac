using System.IO;
using WelsaRio.RenraDex.Plugin;

namespace I1IcfGlRlbTvQTRLKKG
{
    /// <summary>
    /// A script plug-in: known by its file, enabled or not like any plug-in. The script engine is
    /// not in the tree, so the script itself is not run.
    /// </summary>
    internal class ScriptSource : Plugin
    {
        internal ScriptSource(string path)
        {
            string id = Path.GetFileNameWithoutExtension(path);
            PluginHost host = PluginBootstrap.RegistryBootstrap.Instance.Create(id, id);
            Initialize(new PluginInfo(host, path, null, new SettingsAttribute(id, id)));
        }
    }
}
