/*
 * Builds one plugin factory, registers a storage implementation under the registry service type,
 * then publishes the factory through a static field.
 */
using System.Runtime.CompilerServices;
using App.Plugins.Factories;
using App.Plugins.Primary;
using WelsaRio.RenraDex.Plugin;
using RegistryStorageVariantA;

namespace PluginBootstrap
{
    internal class RegistryBootstrap : ReflectivePluginFactory<CoreServicesPluginHost>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterPlugins()
        {
            RegistryBootstrap bootstrap = new RegistryBootstrap();
            bootstrap.RegisterService(typeof(RegistryService), new RegistryValueStoreA());
            // Assigned after registration, so the published factory already holds the registry
            // service.
            Instance = bootstrap;
        }

        internal static bool AlwaysTrue()
        {
            return true;
        }

        internal static bool AlwaysFalse()
        {
            return false;
        }

        /// <summary>
        /// Stays null until RegisterPlugins runs.
        /// </summary>
        public static RegistryBootstrap Instance;
    }
}
