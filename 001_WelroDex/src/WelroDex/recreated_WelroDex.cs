/*
 * Defines the base types for cast devices. CastDevice requires a name, an address, a URL, an icon
 * and a two-argument session factory, and supplies shorter CreateSession overloads that pass a
 * null app id and false for secure. It also has logging helpers and static checks that classify
 * UPnP devices by manufacturer, URN and service count. MDnsDevice adds UUID, port and
 * volume-control members.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Net;
using System.Net.Sockets;


namespace WelroDex
{
    public abstract class CastDevice
    {
        public abstract string Name { get; }
        public abstract string IPAddress { get; }
        public abstract System.Uri BaseURL { get; }
        public abstract Image Icon { get; }
        public abstract CastSession CreateSession(string appId, bool secure);

        public CastSession CreateSession() => CreateSession(null);
        public CastSession CreateSession(string appId) => CreateSession(appId, false);

        protected void log(string msg)
        {
            Diagnostics2.Logger.Write2(msg);
        }

        /// <summary>
        /// Because of Conditional("DEBUG"), calls to this method are dropped unless the calling
        /// code is compiled with DEBUG defined.
        /// </summary>
        [Conditional("DEBUG")]
        protected void dbgLog(string msg)
        {
            log(msg);
        }

        public static bool isChromecastDevice(OpenSource.UPnP.UPnPDevice device)
        {
            // A null manufacturer gives false; the manufacturer exclusion is case-insensitive,
            // while the URN must match exactly.
            return device.Manufacturer != null && !device.Manufacturer.ToLower().Contains("amazon")
                   && device.DeviceURN == "urn:dial-multiscreen-org:device:dial:1";
        }

        public static bool isRokuDevice(OpenSource.UPnP.UPnPDevice device)
        {
            return device.Manufacturer == "Roku" && device.DeviceURN.Contains("urn:roku-com");
        }

        public static bool isAVTransportDevice(OpenSource.UPnP.UPnPDevice device)
        {
            // Exactly one AV transport service is required: zero or two or more give false, and so
            // does a null device.
            return (null != device) &&
                   (1 == device.GetServices(OpenSource.UPnP.AV.CpAVTransport.SERVICE_NAME).Length);
        }
    }

    public abstract class MDnsDevice : CastDevice
    {
        public abstract string UUID { get; }
        public abstract int Port { get; }
        public abstract bool HasVolumeControl { get; }
    }
}
