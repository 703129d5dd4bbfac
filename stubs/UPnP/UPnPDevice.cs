// Stand-in for OpenSource.UPnP's device: what a device description (and its embedded devices)
// says, read over HTTP.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Xml;

namespace OpenSource.UPnP
{
    public class UPnPDevice
    {
        public delegate void OnRemovedHandler(UPnPDevice device);

        public event OnRemovedHandler OnRemoved;

        public string DeviceURN, FriendlyName, Manufacturer, ModelName, ModelNumber, SerialNumber, UniqueDeviceName, LocationURL;
        public Uri BaseURL;
        public IPEndPoint RemoteEndPoint;
        public UPnPDevice ParentDevice;
        public int ExpirationTimeout = 1800;
        /// <summary>Devices' icons are not read.</summary>
        public Image Icon, Icon2;

        private readonly List<UPnPService> services = new List<UPnPService>();
        private readonly List<UPnPDevice> embeddedDevices = new List<UPnPDevice>();
        /// <summary>The description's own fields outside the UPnP namespace, by namespace and name.</summary>
        private readonly Dictionary<string, string> customFields = new Dictionary<string, string>();

        public bool Root
        {
            get { return ParentDevice == null; }
        }

        internal static UPnPDevice FromDescription(string location, IPEndPoint from)
        {
            var document = new XmlDocument { XmlResolver = null };
            using (var client = new WebClient())
                document.LoadXml(client.DownloadString(location));
            var names = new XmlNamespaceManager(document.NameTable);
            names.AddNamespace("d", "urn:schemas-upnp-org:device-1-0");
            string urlBase = document.SelectSingleNode("/d:root/d:URLBase", names)?.InnerText;
            var baseUrl = new Uri(string.IsNullOrEmpty(urlBase) ? location : urlBase);
            return new UPnPDevice(document.SelectSingleNode("/d:root/d:device", names), names, baseUrl, location, from, null);
        }

        private UPnPDevice(XmlNode node, XmlNamespaceManager names, Uri baseUrl, string location, IPEndPoint from, UPnPDevice parent)
        {
            Func<string, string> text = name => node.SelectSingleNode("d:" + name, names)?.InnerText;
            DeviceURN = text("deviceType");
            FriendlyName = text("friendlyName");
            Manufacturer = text("manufacturer");
            ModelName = text("modelName");
            ModelNumber = text("modelNumber");
            SerialNumber = text("serialNumber");
            UniqueDeviceName = text("UDN")?.Replace("uuid:", "");
            BaseURL = baseUrl;
            LocationURL = location;
            RemoteEndPoint = from;
            ParentDevice = parent;
            foreach (XmlNode field in node.ChildNodes)
                if (field is XmlElement && field.NamespaceURI != "urn:schemas-upnp-org:device-1-0")
                    customFields[field.NamespaceURI + " " + field.LocalName] = field.InnerText;
            foreach (XmlNode service in node.SelectNodes("d:serviceList/d:service", names))
            {
                Func<string, string> field = name => service.SelectSingleNode("d:" + name, names)?.InnerText;
                services.Add(new UPnPService(this, field("serviceType"), field("serviceId"),
                    new Uri(baseUrl, field("SCPDURL")), new Uri(baseUrl, field("controlURL")), new Uri(baseUrl, field("eventSubURL"))));
            }
            foreach (XmlNode embedded in node.SelectNodes("d:deviceList/d:device", names))
                embeddedDevices.Add(new UPnPDevice(embedded, names, baseUrl, location, from, this));
        }

        /// <summary>The services of this device and its embedded devices whose type starts with urnPrefix.</summary>
        public UPnPService[] GetServices(string urnPrefix)
        {
            var found = new List<UPnPService>();
            foreach (UPnPService service in services)
                if (service.ServiceURN.StartsWith(urnPrefix, StringComparison.Ordinal))
                    found.Add(service);
            foreach (UPnPDevice device in embeddedDevices)
                found.AddRange(device.GetServices(urnPrefix));
            return found.ToArray();
        }

        /// <summary>A field the description adds in its own namespace; null when it has none.</summary>
        public string GetAttribute(string name, string nameSpace)
        {
            string value;
            customFields.TryGetValue(nameSpace + " " + name, out value);
            return value;
        }

        public UPnPService GetService(string serviceUrn)
        {
            foreach (UPnPService service in services)
                if (service.ServiceURN == serviceUrn)
                    return service;
            return null;
        }

        internal void Remove()
        {
            foreach (UPnPDevice device in embeddedDevices)
                device.Remove();
            OnRemoved?.Invoke(this);
        }
    }
}
