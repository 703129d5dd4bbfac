/*
 * Base for factories that build plug-in hosts from a name and a path; the null lifetime lease
 * keeps remote proxies to it from expiring.
 */
using System;
using System.Runtime.CompilerServices;

namespace App.Plugins.Abstractions
{
    internal abstract class PluginHostFactory : MarshalByRefObject
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public abstract WelsaRio.RenraDex.Plugin.PluginHost Create(string name, string path);
    }
}
