/*
 * A file-logging host whose Services property returns the collection from
 * pPnW6ZnBbKYaFHP3qTw.AltRegistryBootstrap.Instance, fetched anew on each access rather than
 * stored in the host.
 */
using WelsaRio.RenraDex.Plugin;
using System.Runtime.CompilerServices;

namespace App.Plugins.Secondary
{
    internal class AltServicesPluginHost : App.Plugins.Logging.FileLoggingPluginHost
    {
        public AltServicesPluginHost(string id, string name) : base(id, name)
        {
        }

        public override ServiceCollection Services
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return pPnW6ZnBbKYaFHP3qTw.AltRegistryBootstrap.Instance.GetServices();
            }
        }
    }
}
