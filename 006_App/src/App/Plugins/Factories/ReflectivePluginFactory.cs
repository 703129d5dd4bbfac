/*
 * Builds hosts of type H by calling their two-string constructor through reflection. It also holds
 * a service collection that callers fill with RegisterService and read back through GetServices.
 */
using WelsaRio.RenraDex.Plugin;
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace App.Plugins.Factories
{
    internal abstract class ReflectivePluginFactory<H> : App.Plugins.Abstractions.PluginHostFactory where H : PluginHost
    {
        private ServiceCollection services = new ServiceCollection();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RegisterService(Type serviceType, object service)
        {
            ServiceCollection serviceCollection = this.services;
            // Registration locks on the collection itself, but GetServices returns that same
            // instance without locking, so readers see it live.
            lock (serviceCollection)
            {
                this.services.Add(serviceType, service);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ServiceCollection GetServices()
        {
            return this.services;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override PluginHost Create(string name, string path)
        {
            // H needs a public constructor taking two strings; name and path are passed to it in
            // that order.
            ConstructorInfo constructor = typeof(H).GetConstructor(new Type[]
            {
                typeof(string),
                typeof(string)
            });
            return (H)constructor.Invoke(new object[]
            {
                name,
                path
            });
        }
    }
}
