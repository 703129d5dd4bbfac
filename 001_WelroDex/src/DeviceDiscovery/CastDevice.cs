/*
 * Keeps one shared table of discovered cast targets, fed by two sources: a UPnP control point that
 * searches for root devices, and an mDNS browser for a single service type. UPnP additions are
 * classified by the CastDevice checks into ChromecastDevice, RokuDevice or AvTransportDevice and
 * keyed by unique device name, while mDNS announcements become FireTVDevice entries keyed by UUID.
 * Every change to the table happens under a lock on the dictionary, and each change raises
 * DevicesChanged while that lock is still held. A lifetime monitor periodically triggers rescans
 * for watched UPnP devices. Start has to run before Rescan or any callback does anything.
 * ProductInfo is a small id/name/version holder whose equality goes by product id.
 */
namespace DeviceDiscovery {
    using WelroDex;
    using OpenSource.UPnP;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Web;
    using System.Web.UI;
    using Tmds.MDns;
    using DeviceDiscovery2;
    using Chromecast.Casting;
    using RokuDevices;
    using WelroDex.UPnPRenderer;
    using Diagnostics2;

    /// <summary>
    /// Callbacks from the control point, the lifetime monitor and the mDNS browser may arrive on
    /// their own threads, so the devices dictionary doubles as the lock object for every read and
    /// write of it.
    /// </summary>
    internal class DeviceDiscoverer
    {
        /// <summary>
        /// Holds both UPnP entries (key UniqueDeviceName) and mDNS entries (key UUID). Writing
        /// through the indexer to an existing key replaces that entry instead of adding a second
        /// one.
        /// </summary>
        private Dictionary<string, CastDevice> devices = new Dictionary<string, CastDevice>();
        /// <summary>
        /// Null until Start and again after Stop; Start and Rescan use this null check to tell
        /// whether discovery is running.
        /// </summary>
        private UPnPSmartControlPoint controlPoint;
        private LifeTimeMonitor lifeTimeMonitor;
        private ServiceBrowser serviceBrowser;
        private EventHandler devicesChanged;

        /// <summary>
        /// Subscribe and unsubscribe swap the delegate with a compare-exchange loop. If another
        /// thread changed devicesChanged between the read and the swap, the exchange fails and the
        /// combine or remove is retried on the fresh value, so no subscription is lost and no lock
        /// is taken.
        /// </summary>
        public event EventHandler DevicesChanged
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                EventHandler handler;
                EventHandler value2;
                do
                {
                    handler = this.devicesChanged;
                    value2 = (EventHandler) Delegate.Combine(handler, value);
                }
                while (Interlocked.CompareExchange<EventHandler>(ref this.devicesChanged, value2, handler) != handler);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                EventHandler handler;
                EventHandler value2;
                do
                {
                    handler = this.devicesChanged;
                    value2 = (EventHandler) Delegate.Remove(handler, value);
                }
                while (Interlocked.CompareExchange<EventHandler>(ref this.devicesChanged, value2, handler) != handler);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Start()
        {
            Utils.ReportBrokenDevices = true;
            // A second call while discovery is running does nothing; an existing control point is
            // never replaced here.
            if (this.controlPoint == null)
            {
                this.Log("Discover Chromecast and others(Roku, UPnP AVTransport Servers)..");
                // The monitor must exist before the control point is built, because OnDeviceAdded
                // can fire from then on and calls WatchDevice, which uses lifeTimeMonitor.
                this.lifeTimeMonitor = new LifeTimeMonitor();
                this.lifeTimeMonitor.OnExpired += new LifeTimeMonitor.LifeTimeHandler(this.OnDeviceExpired);
                // The add handler is passed through the constructor, and "upnp:rootdevice" limits
                // the search to root devices.
                this.controlPoint = new UPnPSmartControlPoint(new UPnPSmartControlPoint.DeviceHandler(this.OnDeviceAdded), "upnp:rootdevice");
                this.controlPoint.OnRemovedDevice += new UPnPSmartControlPoint.DeviceHandler(this.OnDeviceRemoved);
                this.controlPoint.Rescan(-1);
                this.Log("Discover Chromecast mDNS");
                this.serviceBrowser = new ServiceBrowser();
                this.serviceBrowser.ServiceAdded += new EventHandler<ServiceAnnouncementEventArgs>(this.OnServiceAnnounced);
                // Removals go to the same handler as additions; OnServiceAnnounced tells them
                // apart through Announcement.IsRemoved.
                this.serviceBrowser.ServiceRemoved += new EventHandler<ServiceAnnouncementEventArgs>(this.OnServiceAnnounced);
                this.serviceBrowser.ServiceChanged += new EventHandler<ServiceAnnouncementEventArgs>(this.OnServiceChanged);
                // Browsing starts only after all three handlers are attached.
                this.serviceBrowser.StartBrowse(AmazonFlingConstants.SERVICE_TYPE, true);
            }
        }

        /// <summary>
        /// Turns an mDNS announcement into a FireTVDevice, then either removes it or adds/replaces
        /// it under its UUID. Announcements without data, or whose parse yields null or a blank
        /// UUID, are only logged. Any exception, including one from FireTVDevice.FromAnnouncement,
        /// is caught and logged, so it never propagates to the browser; the inner finally blocks
        /// release the lock before the catch runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnServiceAnnounced(object sender, ServiceAnnouncementEventArgs e)
        {
            Dictionary<string, CastDevice> dictionary = null;
            bool lockTaken = false;
            try
            {
                if ((e != null) && (e.Announcement != null))
                {
                    FireTVDevice fireTvDevice = FireTVDevice.FromAnnouncement(e);
                    if ((fireTvDevice != null) && !string.IsNullOrWhiteSpace(fireTvDevice.UUID))
                    {
                        if (e.Announcement.IsRemoved)
                        {
                            this.Log("Removing : ");
                            lockTaken = false;
                            try
                            {
                                // The locked object is captured in the local so Monitor.Exit in
                                // finally releases exactly the instance that was entered.
                                // lockTaken stays false if Enter did not acquire the lock, and
                                // then Exit is skipped.
                                Monitor.Enter(dictionary = this.devices, ref lockTaken);
                                if (this.devices.ContainsKey(fireTvDevice.UUID))
                                {
                                    this.devices.Remove(fireTvDevice.UUID);
                                    this.Log("Remove device from Dict : " + fireTvDevice.UUID);
                                    // Raised only when an entry was actually removed; an unknown
                                    // UUID only logs.
                                    this.RaiseDevicesChanged();
                                }
                                else
                                {
                                    this.Log("Device not found in Dict : " + fireTvDevice.UUID);
                                }
                            }
                            finally
                            {
                                if (lockTaken)
                                {
                                    Monitor.Exit(dictionary);
                                }
                            }
                        }
                        else
                        {
                            lockTaken = false;
                            try
                            {
                                Monitor.Enter(dictionary = this.devices, ref lockTaken);
                                // Re-announcing the same UUID overwrites the old entry, and the
                                // change event fires each time even if nothing differs.
                                this.devices[fireTvDevice.UUID] = fireTvDevice;
                                this.Log("Add/replace device : " + fireTvDevice.UUID);
                                this.RaiseDevicesChanged();
                            }
                            finally
                            {
                                if (lockTaken)
                                {
                                    Monitor.Exit(dictionary);
                                }
                            }
                        }
                    }
                    else
                    {
                        this.Log("Error parsing mdns device : ");
                    }
                }
                else
                {
                    this.Log("mDNS service not found");
                }
            }
            catch (Exception exception)
            {
                this.Log("Error on device mDNS announce : " + exception.Message);
            }
        }

        /// <summary>
        /// Only logs; changed announcements do not update the table.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnServiceChanged(object sender, ServiceAnnouncementEventArgs e)
        {
            this.Log("mDNS service changed");
        }

        /// <summary>
        /// Does nothing before Start or after Stop.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Rescan()
        {
            if (this.controlPoint != null)
            {
                this.controlPoint.Rescan(-1);
            }
        }

        /// <summary>
        /// Unhooks the handlers and drops the control point and lifetime monitor, so a later Start
        /// builds fresh ones. The devices table is not cleared, so GetDevices keeps returning the
        /// last known entries.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Stop()
        {
            if (this.controlPoint != null)
            {
                this.Log("Destroying UPnP Smart Control Point");
                this.controlPoint.OnRemovedDevice -= new UPnPSmartControlPoint.DeviceHandler(this.OnDeviceRemoved);
                this.controlPoint.OnAddedDevice -= new UPnPSmartControlPoint.DeviceHandler(this.OnDeviceAdded);
                this.controlPoint = null;
                this.lifeTimeMonitor.OnExpired -= new LifeTimeMonitor.LifeTimeHandler(this.OnDeviceExpired);
                this.lifeTimeMonitor = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Log(string message)
        {
            Logger.Write2(message);
        }

        /// <summary>
        /// The checks run in a fixed order, so a device that passes isChromecastDevice is never
        /// classed as Roku or AVTransport. A device matching none of them is ignored without
        /// logging. A repeated announcement with the same UniqueDeviceName replaces the stored
        /// wrapper and registers it with the lifetime monitor again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDeviceAdded(UPnPSmartControlPoint sender, UPnPDevice device)
        {
            UPNPCastDevice device2 = null;
            if (CastDevice.isChromecastDevice(device))
            {
                device2 = new ChromecastDevice(device);
            }
            else if (CastDevice.isRokuDevice(device))
            {
                device2 = new RokuDevice(device);
            }
            else if (CastDevice.isAVTransportDevice(device))
            {
                device2 = new AvTransportDevice(device);
            }
            if (device2 != null)
            {
                this.Log(string.Format("Found AV Device : {0} - {1}, {2}, {3}, {4}, {5}", new object[] { device2.GetType().Name, device.FriendlyName, device.Manufacturer, device.ModelName, device.LocationURL, device.UniqueDeviceName }));
                bool lockTaken = false;
                Dictionary<string, CastDevice> dictionary = null;
                try
                {
                    Monitor.Enter(dictionary = this.devices, ref lockTaken);
                    // Registering with the monitor is what later drives OnDeviceExpired for this
                    // device.
                    this.WatchDevice(device);
                    this.devices[device.UniqueDeviceName] = device2;
                    this.RaiseDevicesChanged();
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(dictionary);
                    }
                }
            }
        }

        /// <summary>
        /// Acts only when the device passes the Chromecast or Roku check; for any other device
        /// nothing happens.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDeviceRemoved(UPnPSmartControlPoint sender, UPnPDevice device)
        {
            if (CastDevice.isChromecastDevice(device) || CastDevice.isRokuDevice(device))
            {
                this.Log("Removing as it offline " + device.UniqueDeviceName);
                bool lockTaken = false;
                Dictionary<string, CastDevice> dictionary = null;
                try
                {
                    Monitor.Enter(dictionary = this.devices, ref lockTaken);
                    // The device is taken off the monitor first, so no further expiry callbacks
                    // are scheduled for it.
                    this.lifeTimeMonitor.Remove(device);
                    this.devices.Remove(device.UniqueDeviceName);
                    this.RaiseDevicesChanged();
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(dictionary);
                    }
                }
            }
        }

        /// <summary>
        /// Fires when a watched device's interval runs out, and removes nothing. It asks the
        /// control point to rescan, and if the device is still in the table, watches it again. Each
        /// listed device therefore keeps triggering a rescan about every ExpirationTimeout/6 until
        /// the control point reports it removed. Errors are logged with the full exception text,
        /// not just the message.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDeviceExpired(LifeTimeMonitor sender, object obj)
        {
            try
            {
                UPnPDevice device = obj as UPnPDevice;
                this.controlPoint.Rescan(-1);
                bool lockTaken = false;
                Dictionary<string, CastDevice> dictionary = null;
                try
                {
                    Monitor.Enter(dictionary = this.devices, ref lockTaken);
                    if (this.devices.ContainsKey(device.UniqueDeviceName))
                    {
                        this.WatchDevice(device);
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(dictionary);
                    }
                }
            }
            catch (Exception exception)
            {
                this.Log("Discovery error : " + exception);
            }
        }

        /// <summary>
        /// The watch interval is a sixth of the device's advertised expiration: an
        /// ExpirationTimeout of 1800 gives 1800 / 6 = 300.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WatchDevice(UPnPDevice device)
        {
            this.lifeTimeMonitor.Add(device, device.ExpirationTimeout / 6);
        }

        /// <summary>
        /// Reads the delegate into a local once, so a concurrent unsubscribe cannot make it null
        /// between the check and the call. The sender is this discoverer and the EventArgs is null,
        /// so handlers must not read e. All callers hold the devices lock, so handlers run inside
        /// it; Monitor is reentrant, so a handler may call GetDevices on the same thread.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RaiseDevicesChanged()
        {
            EventHandler handler = this.devicesChanged;
            if (handler != null)
            {
                handler.Invoke(this, null);
            }
        }

        /// <summary>
        /// Returns a new list copied under the lock, so callers can enumerate it while discovery
        /// keeps changing the table. An empty table gives an empty list, never null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<CastDevice> GetDevices()
        {
            bool lockTaken = false;
            List<CastDevice> list;
            Dictionary<string, CastDevice> dictionary = null;
            try
            {
                Monitor.Enter(dictionary = this.devices, ref lockTaken);
                list = new List<CastDevice>(this.devices.Values);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(dictionary);
                }
            }
            return list;
        }
    }
}

namespace ProductModels {
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Name and product id are fixed at construction; only Version can be changed later.
    /// </summary>
    internal class ProductInfo
    {
        private string productId;
        private string name;
        private string version;

        public string Name =>
            this.name;

        public string Version
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get =>
                this.version;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.version = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ProductInfo(string productId, string name)
        {
            this.productId = productId;
            this.name = name;
        }

        /// <summary>
        /// Equality goes only by product id and ignores name and version. If the other instance's
        /// id is null or empty the result is false, so such an instance is not equal even to
        /// itself. Null and objects that are not ProductInfo also give false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            ProductInfo other = obj as ProductInfo;
            return (((other != null) && !string.IsNullOrEmpty(other.GetProductId())) && (other.GetProductId() == this.GetProductId()));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetProductId()
        {
            return this.productId;
        }
    }

}
