using App.Plugins.Factories;
using App.Plugins.Secondary;

namespace pPnW6ZnBbKYaFHP3qTw
{
    /// <summary>The second host factory; the plug-in manager registers its services in it.</summary>
    internal class AltRegistryBootstrap : ReflectivePluginFactory<AltServicesPluginHost>
    {
        public static AltRegistryBootstrap Instance;

        public static void RegisterPlugins()
        {
            Instance = new AltRegistryBootstrap();
        }
    }
}
