/*
 * A file-logging host whose Services property returns the collection from
 * PluginBootstrap.RegistryBootstrap.Instance, fetched anew on each access rather than stored in
 * the host.
 */
using WelsaRio.RenraDex.Plugin;
using System.Runtime.CompilerServices;

namespace App.Plugins.Primary
{
    internal class CoreServicesPluginHost : App.Plugins.Logging.FileLoggingPluginHost
    {
        public CoreServicesPluginHost(string id, string name) : base(id, name)
        {
        }

        public override ServiceCollection Services
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return PluginBootstrap.RegistryBootstrap.Instance.GetServices();
            }
        }
    }
}
