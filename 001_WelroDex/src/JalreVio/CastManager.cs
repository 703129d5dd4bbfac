using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using DeviceDiscovery;
using PageSnapshots;

namespace JalreVio
{
    internal enum DeviceState
    {
        NotFound,
        Found
    }

    internal enum CastStatus
    {
        None,
        Saved,
        SaveFailed,
        RecordingStarted,
        RecordingFailed,
        CastFailed,
        Completed
    }

    internal enum PlayMode
    {
        Preview,
        Crop
    }

    /// <summary>A device the capture can cast to, as the discoverer found it.</summary>
    internal class CastDevice2
    {
        internal readonly WelroDex.CastDevice Device;
        private bool available = true;
        private bool casting;

        internal CastDevice2(WelroDex.CastDevice device)
        {
            Device = device;
        }

        internal string GetId() { return IdOf(Device); }

        internal static string IdOf(WelroDex.CastDevice device) { return device.Name + "@" + device.BaseURL; }

        internal string GetName() { return Device.Name; }

        /// <summary>The kind of device: its class's name.</summary>
        internal string GetKind() { return Device.GetType().Name; }

        internal bool IsAvailable() { return available; }

        internal void SetAvailable(bool value) { available = value; }

        internal bool IsCasting() { return casting; }

        internal void SetCasting(bool value) { casting = value; }
    }

    /// <summary>A cast that was asked for; the control shows its progress dialog while it runs.</summary>
    internal class CastRequest
    {
        private readonly CastDevice2 device;

        internal CastRequest(CastDevice2 device, Guid captureId)
        {
            this.device = device;
        }

        internal ProgressForm ProgressForm { get; set; }

        internal CastDevice2 GetDevice() { return device; }
    }

    internal class DevicesChangedArgs : EventArgs
    {
        private readonly bool statusUpdate;
        private readonly List<CastDevice2> devices;
        private readonly DeviceState state;

        /// <summary>statusUpdate: devices holds the devices casting now; otherwise all devices found.</summary>
        internal DevicesChangedArgs(bool statusUpdate, List<CastDevice2> devices, DeviceState state)
        {
            this.statusUpdate = statusUpdate;
            this.devices = devices;
            this.state = state;
        }

        internal bool IsStatusUpdate() { return statusUpdate; }

        internal List<CastDevice2> GetDevices() { return devices; }

        internal DeviceState GetState() { return state; }
    }

    internal class RecordingFinishedArgs : EventArgs
    {
        private readonly object userState;
        private readonly CastDevice2 device;
        private readonly Guid sessionId;
        private readonly string streamUrl;
        private readonly Exception error;

        internal RecordingFinishedArgs(object userState, CastDevice2 device, Guid sessionId, string streamUrl, Exception error)
        {
            this.userState = userState;
            this.device = device;
            this.sessionId = sessionId;
            this.streamUrl = streamUrl;
            this.error = error;
        }

        internal object GetUserState() { return userState; }

        internal bool Succeeded() { return error == null; }

        internal CastDevice2 GetDevice() { return device; }

        internal Guid GetSessionId() { return sessionId; }

        internal string GetStreamUrl() { return streamUrl; }

        internal Exception GetError() { return error; }

        internal string GetMessage() { return error == null ? streamUrl : error.Message; }
    }

    /// <summary>
    /// The capture's casting and recording: the devices the discoverer finds, a saved capture's video
    /// loaded on one of them, or recorded by the media server's recorder.
    /// </summary>
    internal class CastManager
    {
        /// <summary>How long Discover waits for devices to answer.</summary>
        private const int DiscoveryTime = 3000;

        private readonly DeviceDiscoverer discoverer = new DeviceDiscoverer();
        private readonly Dictionary<string, CastDevice2> devices = new Dictionary<string, CastDevice2>();
        private DeviceState state = DeviceState.NotFound;
        private bool reporting;
        private EventHandler<DevicesChangedArgs> devicesChanged;
        private EventHandler<RecordingFinishedArgs> recordingFinished;

        /// <summary>Starts the search; the devices are reported from the first Discover on, and then whenever they change.</summary>
        internal void Start()
        {
            discoverer.DevicesChanged += (sender, e) =>
            {
                if (reporting)
                {
                    Refresh();
                }
            };
            discoverer.Start();
        }

        /// <summary>Searches again and reports the devices found; wait blocks until they had time to answer.</summary>
        internal void Discover(bool wait)
        {
            discoverer.Rescan();
            if (wait)
            {
                Thread.Sleep(DiscoveryTime);
            }
            Refresh();
            reporting = true;
        }

        internal DeviceState GetState() { return state; }

        internal void AddDevicesChangedHandler(EventHandler<DevicesChangedArgs> handler) { devicesChanged += handler; }

        internal void AddRecordingFinishedHandler(EventHandler<RecordingFinishedArgs> handler) { recordingFinished += handler; }

        /// <summary>Marks the devices the discoverer no longer lists unavailable and reports the list.</summary>
        private void Refresh()
        {
            List<CastDevice2> list;
            lock (devices)
            {
                foreach (CastDevice2 known in devices.Values)
                {
                    known.SetAvailable(false);
                }
                foreach (WelroDex.CastDevice found in discoverer.GetDevices())
                {
                    CastDevice2 device;
                    if (!devices.TryGetValue(CastDevice2.IdOf(found), out device))
                    {
                        device = new CastDevice2(found);
                        devices[device.GetId()] = device;
                    }
                    device.SetAvailable(true);
                }
                list = new List<CastDevice2>(devices.Values);
                state = list.Exists(d => d.IsAvailable()) ? DeviceState.Found : DeviceState.NotFound;
            }
            Raise(devicesChanged, new DevicesChangedArgs(false, list, state));
        }

        /// <summary>Loads the saved capture's video on the device, on a thread; RecordingFinished tells how it went.</summary>
        internal void Cast(CastDevice2 device, Guid captureId, object userState)
        {
            new Thread(() =>
            {
                string url = null;
                Exception error = null;
                try
                {
                    CheckAccount();
                    string title, description;
                    url = ReadItem(captureId, out title, out description);
                    WelroDex.CastSession session = device.Device.CreateSession();
                    session.Connect();
                    session.Load(url, title, true, null, 0, description, null, null, null, null, null);
                    device.SetCasting(true);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                Raise(recordingFinished, new RecordingFinishedArgs(userState, device, captureId, url, error));
                if (error == null)
                {
                    Raise(devicesChanged, new DevicesChangedArgs(true, new List<CastDevice2> { device }, state));
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>Has the recorder record the saved capture's video into the folder target; false when it can't start, the login gate when no account is signed in.</summary>
        internal bool StartRecording(string target, Guid captureId)
        {
            CheckAccount();
            try
            {
                string title, description;
                string url = ReadItem(captureId, out title, out description);
                string file = Path.Combine(target, captureId + Path.GetExtension(new Uri(url).AbsolutePath));
                StandIns.CaptureServer.Record(url, file, error => Raise(recordingFinished, new RecordingFinishedArgs(captureId, null, captureId, file, error)));
                return true;
            }
            catch (Exception ex)
            {
                Diagnostics2.Logger.Write2(ex.ToString());
                return false;
            }
        }

        /// <summary>The login gate: recording and casting go through the media server, which needs a signed-in account.</summary>
        private static void CheckAccount()
        {
            if (string.IsNullOrEmpty(StandIns.CaptureServer.Account))
            {
                throw new LoginRemotableException("No account is signed in to the media server.");
            }
        }

        /// <summary>The video address, title and description of the item SaveCapture wrote.</summary>
        private static string ReadItem(Guid captureId, out string title, out string description)
        {
            XmlDocument item = new XmlDocument();
            item.Load(Path.Combine(ToolbarConstants.RootFolderPath, captureId + ".xml"));
            title = item.SelectSingleNode("/JalreVioMediaItem/Title").InnerText;
            description = item.SelectSingleNode("/JalreVioMediaItem/Description").InnerText;
            return item.SelectSingleNode("/JalreVioMediaItem/VideoDocUrl").InnerText;
        }

        private void Raise<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
            if (handler != null)
            {
                handler(this, args);
            }
        }
    }

    /// <summary>The device picker: one button a device, whose Tag is the device's id; a click picks it and closes.</summary>
    internal class CastDeviceDialog : Form
    {
        private readonly FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };
        private EventHandler deviceSelected;

        internal CastDeviceDialog(Form owner)
        {
            Owner = owner;
            Text = "Cast to";
            ClientSize = new System.Drawing.Size(320, 240);
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(buttons);
        }

        /// <summary>availableOnly leaves out the devices that are gone.</summary>
        internal void SetDevices(List<CastDevice2> devices, bool availableOnly)
        {
            buttons.Controls.Clear();
            foreach (CastDevice2 device in devices)
            {
                if (availableOnly && !device.IsAvailable())
                {
                    continue;
                }
                RoundButtonSk button = new RoundButtonSk { Text = device.GetName(), Tag = device.GetId(), Width = 290 };
                button.Click += (sender, e) =>
                {
                    if (deviceSelected != null)
                    {
                        deviceSelected(sender, e);
                    }
                    Close();
                };
                buttons.Controls.Add(button);
            }
        }

        internal void AddDeviceSelectedHandler(EventHandler handler) { deviceSelected += handler; }

        internal void RemoveDeviceSelectedHandler(EventHandler handler) { deviceSelected -= handler; }
    }
}
