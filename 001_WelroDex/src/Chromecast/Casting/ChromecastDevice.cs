/*
 * Wraps a UPnP device as a cast device and builds sessions that address the device's IP on fixed
 * port 8009, passing the application id through unchanged.
 */
using System;
using OpenSource.UPnP;
using System.Runtime.CompilerServices;

namespace Chromecast.Casting {
    internal class ChromecastDevice : WelroDex.UPNPCastDevice {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ChromecastDevice(UPnPDevice device) : base(device) {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override WelroDex.CastSession CreateSession(string applicationId, bool secure) {
            UriBuilder builder = new UriBuilder();
            // The secure flag only changes which string table entry supplies the scheme; host and
            // port are the same either way.
            builder.Scheme = secure ? Localization.StringTable.Get(64320) : Localization.StringTable.Get(64308);
            builder.Host = IPAddress;
            builder.Port = 8009;
            return new WelroDex.ChromecastSession(builder.Uri, applicationId);
        }
    }
}
