// Stand-in for Intel's OpenSource.UPnP control point (not served by any registry): SSDP search and
// answers over UDP, then each device's description fetched over HTTP. Only the members the
// programs call.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace OpenSource.UPnP
{
    public class UPnPSmartControlPoint
    {
        public delegate void DeviceHandler(UPnPSmartControlPoint sender, UPnPDevice device);
        public delegate void ServiceHandler(UPnPSmartControlPoint sender, UPnPService service);

        /// <summary>
        /// Where M-SEARCH goes: the SSDP multicast address unless the setting VALNOTO_SSDP
        /// ("address:port", e.g. 127.0.0.1:41900) names another.
        /// </summary>
        public static IPEndPoint SearchEndPoint = ParseEndPoint(Environment.GetEnvironmentVariable("VALNOTO_SSDP") ?? "239.255.255.250:1900");

        /// <summary>How long answers to one search are collected.</summary>
        public static int SearchWindowMilliseconds = 1500;

        public event DeviceHandler OnAddedDevice;
        public event DeviceHandler OnRemovedDevice;
        public event ServiceHandler OnAddedService;
        public event ServiceHandler OnRemovedService;

        private readonly string filter;
        private readonly Dictionary<string, UPnPDevice> devices = new Dictionary<string, UPnPDevice>();

        public UPnPSmartControlPoint(DeviceHandler onAddedDevice, string filter) : this(onAddedDevice, null, filter)
        {
        }

        /// <summary>Searches at once for filter: "upnp:rootdevice", a device type or a service type (a prefix of it).</summary>
        public UPnPSmartControlPoint(DeviceHandler onAddedDevice, ServiceHandler onAddedService, string filter)
        {
            this.filter = filter;
            if (onAddedDevice != null)
                OnAddedDevice += onAddedDevice;
            if (onAddedService != null)
                OnAddedService += onAddedService;
            Rescan(0);
        }

        static IPEndPoint ParseEndPoint(string text)
        {
            int colon = text.LastIndexOf(':');
            return new IPEndPoint(IPAddress.Parse(text.Substring(0, colon)), int.Parse(text.Substring(colon + 1)));
        }

        /// <summary>Searches again after delaySeconds (at once when it is not positive); devices that no longer answer are removed.</summary>
        public void Rescan(int delaySeconds)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                Thread.Sleep(Math.Max(0, delaySeconds) * 1000);
                Search();
            });
        }

        private void Search()
        {
            var seen = new HashSet<string>();
            using (var socket = new UdpClient(new IPEndPoint(SearchEndPoint.Address.Equals(IPAddress.Loopback) ? IPAddress.Loopback : IPAddress.Any, 0)))
            {
                byte[] request = Encoding.ASCII.GetBytes("M-SEARCH * HTTP/1.1\r\nHOST: " + SearchEndPoint + "\r\nMAN: \"ssdp:discover\"\r\nMX: 1\r\nST: " + filter + "\r\n\r\n");
                socket.Send(request, request.Length, SearchEndPoint);
                DateTime end = DateTime.UtcNow.AddMilliseconds(SearchWindowMilliseconds);
                while (DateTime.UtcNow < end)
                {
                    socket.Client.ReceiveTimeout = Math.Max(1, (int)(end - DateTime.UtcNow).TotalMilliseconds);
                    IPEndPoint from = null;
                    byte[] answer;
                    try { answer = socket.Receive(ref from); }
                    catch (SocketException) { break; }
                    string location = Header(Encoding.ASCII.GetString(answer), "LOCATION");
                    if (location != null && seen.Add(location))
                        Found(location, from);
                }
            }
            List<UPnPDevice> gone;
            lock (devices)
            {
                gone = new List<UPnPDevice>();
                foreach (var entry in devices)
                    if (!seen.Contains(entry.Key))
                        gone.Add(entry.Value);
                foreach (UPnPDevice device in gone)
                    devices.Remove(device.LocationURL);
            }
            foreach (UPnPDevice device in gone)
                Removed(device);
        }

        static string Header(string message, string name)
        {
            foreach (string line in message.Split('\n'))
            {
                int colon = line.IndexOf(':');
                if (colon > 0 && line.Substring(0, colon).Trim().Equals(name, StringComparison.OrdinalIgnoreCase))
                    return line.Substring(colon + 1).Trim();
            }
            return null;
        }

        private void Found(string location, IPEndPoint from)
        {
            lock (devices)
            {
                if (devices.ContainsKey(location))
                    return;
            }
            UPnPDevice device;
            try
            {
                device = UPnPDevice.FromDescription(location, from);
            }
            catch (Exception)
            {
                if (Utils.ReportBrokenDevices)
                    Console.Error.WriteLine("UPnP: no description at " + location);
                return;
            }
            lock (devices)
                devices[location] = device;
            if (filter == "upnp:rootdevice" || device.DeviceURN.StartsWith(filter, StringComparison.Ordinal))
                OnAddedDevice?.Invoke(this, device);
            foreach (UPnPService service in device.GetServices(filter))
                OnAddedService?.Invoke(this, service);
        }

        private void Removed(UPnPDevice device)
        {
            foreach (UPnPService service in device.GetServices(filter))
                OnRemovedService?.Invoke(this, service);
            OnRemovedDevice?.Invoke(this, device);
            device.Remove();
        }
    }

    public static class Utils
    {
        /// <summary>Whether devices whose description can't be read are reported (on the error output).</summary>
        public static bool ReportBrokenDevices;
    }
}
