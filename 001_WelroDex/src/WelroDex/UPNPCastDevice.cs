/*
 * Adapts a discovered UPnP device to the CastDevice base. Name, address, base URL and icon are
 * read from the wrapped device on each get, so nothing is copied when the object is built.
 */
using System;
using System.Drawing;
using OpenSource.UPnP;

namespace WelroDex
{
    /// <summary>
    /// Base for all UPNPs. Gets their name from their UPNP
    /// </summary>
    public abstract class UPNPCastDevice : CastDevice
    {
        protected UPnPDevice device;

        //Getter
        public UPnPDevice UPnPDevice
        {
            get
            {
                return device;
            }
        }

        public override String Name
        {
            get { return device.FriendlyName; }
        }

        public override String IPAddress
        {
            get { return device.RemoteEndPoint.Address.ToString(); }
        }

        public override Uri BaseURL
        {
            get { return device.BaseURL; }
        }

        public override Image Icon
        {
            // Prefers Icon2 and falls back to Icon only when Icon2 is null.
            get { return (device.Icon2 != null) ? device.Icon2 : device.Icon; }
        }

        public UPNPCastDevice(UPnPDevice device)
            : base()
        {
            // The device is not checked for null, and every property getter above dereferences it.
            this.device = device;
        }
    }
}
