/*
 * Wraps a UPnP device as a RokuDevice whose sessions reach it over HTTP on port 8060.
 */
using System;
using System.Net;

namespace RokuDevices
{
    using OpenSource.UPnP;
    using WelroDex;

    internal class RokuDevice : UPNPCastDevice
    {
        public RokuDevice(UPnPDevice device)
            : base(device)
        {

        }

        public override CastSession CreateSession(string uniqueDeviceName, bool audioOnly)
        {
            UriBuilder ubi = new UriBuilder();
            ubi.Host = IPAddress;
            ubi.Port = 8060;
            return new RokuSession(new Uri(ubi.Uri.ToString()), uniqueDeviceName, device.SerialNumber);
        }
    }
}
