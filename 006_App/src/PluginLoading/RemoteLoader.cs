using System;
using System.IO;
using System.Security.Policy;
using Sandbox;

namespace PluginLoading
{
    /// <summary>Reads the zone of a plug-in file in a domain of its own, so the settings program's domain loads nothing of it.</summary>
    internal class RemoteLoader : MarshalByRefObject
    {
        /// <summary>
        /// The zone the file's location gives, unless the sandbox is to inherit this domain's
        /// grant. A file on this computer runs as Trusted: a sandbox never gets the computer's full
        /// trust.
        /// </summary>
        internal SandboxManager.SecurityZone hk5FBlaUDA(string path, SandboxManager.SecurityZone zone)
        {
            if (zone == SandboxManager.SecurityZone.Inherited)
            {
                return zone;
            }
            switch (Zone.CreateFromUrl(new Uri(Path.GetFullPath(path)).AbsoluteUri).SecurityZone)
            {
                case System.Security.SecurityZone.MyComputer:
                case System.Security.SecurityZone.Trusted:
                    return SandboxManager.SecurityZone.Trusted;
                case System.Security.SecurityZone.Intranet:
                    return SandboxManager.SecurityZone.Intranet;
                default:
                    return SandboxManager.SecurityZone.Internet;
            }
        }
    }
}
