using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PageSnapshots;

namespace JalreVio
{
    /// <summary>The player page: the page's videos to choose from, in preview or crop mode.</summary>
    internal class PlayerPanel : Panel
    {
        private readonly ListBox list = new ListBox { Dock = DockStyle.Fill, FormattingEnabled = true };
        private readonly Label source = new Label { Dock = DockStyle.Top };
        private readonly Label modeLabel = new Label { Dock = DockStyle.Top };
        private List<FrameSession> sessions;
        private PlayMode mode;
        private Rectangle selectionBounds;
        private bool filling;
        private EventHandler selectedSessionChanged;

        internal event EventHandler BackClicked, NextClicked, SaveClicked, RecordClicked, PlayClicked;

        internal PlayerPanel()
        {
            list.Format += (sender, e) => e.Value = ((FrameSession)e.ListItem).GetTitle() + " (" + ((FrameSession)e.ListItem).GetSize().Width + " x " + ((FrameSession)e.ListItem).GetSize().Height + ")";
            list.SelectedIndexChanged += (sender, e) =>
            {
                if (!filling && selectedSessionChanged != null)
                    selectedSessionChanged(this, e);
            };
            Controls.Add(list);
            Controls.Add(modeLabel);
            Controls.Add(source);
            Controls.Add(PanelButtons.Bar("Back", (sender, e) => BackClicked?.Invoke(this, e), "Next", (sender, e) => NextClicked?.Invoke(this, e)));
            SetMode(PlayMode.Preview);
        }

        internal FrameSession CurrentSession { get; set; }

        internal List<FrameSession> Sessions
        {
            get { return sessions; }
            set
            {
                FrameSession selected = GetSelectedSession();
                sessions = value;
                filling = true;
                list.Items.Clear();
                if (value != null)
                    list.Items.AddRange(value.ToArray());
                list.SelectedItem = selected;
                filling = false;
            }
        }

        internal Point ClickPoint { get; set; }

        internal Rectangle CropRectangle { get; set; }

        /// <summary>The crop, or the whole selection when none is set.</summary>
        internal Rectangle GetCropRectangle()
        {
            return CropRectangle.IsEmpty ? selectionBounds : CropRectangle;
        }

        internal void SetSelectionBounds(Rectangle bounds)
        {
            selectionBounds = bounds;
        }

        internal FrameSession GetSelectedSession()
        {
            return list.SelectedItem as FrameSession;
        }

        internal void SelectSession(FrameSession session)
        {
            list.SelectedItem = session;
        }

        internal void AddSelectedSessionChangedHandler(EventHandler handler)
        {
            selectedSessionChanged += handler;
        }

        internal PlayMode GetMode()
        {
            return mode;
        }

        internal void SetMode(PlayMode value)
        {
            mode = value;
            modeLabel.Text = value.ToString();
        }

        internal void SetActive(bool active)
        {
            Enabled = active;
        }

        /// <summary>The stand-in browser plays no video, so the preview is the chosen element's box: nothing runs to stop.</summary>
        internal void StopPreview()
        {
        }

        internal void RefreshView()
        {
            list.Refresh();
        }

        /// <summary>Forgets the click point and crop of the last session.</summary>
        internal void ResetView()
        {
            ClickPoint = Point.Empty;
            CropRectangle = Rectangle.Empty;
        }

        /// <summary>Shows where a cast or recording would go, and whether it can.</summary>
        internal void SetSource(string text, bool enabled)
        {
            source.Text = text;
            source.Enabled = enabled;
        }
    }

    /// <summary>The save page: the capture's title and what it captures.</summary>
    internal class SavePanel : Panel
    {
        private readonly TextBox titleBox = new TextBox { Dock = DockStyle.Top };
        private readonly Label info = new Label { Dock = DockStyle.Top, Height = 40 };
        private CaptureJob job;
        private string title;

        internal event EventHandler BackClicked, SaveClicked;

        internal SavePanel()
        {
            Controls.Add(info);
            Controls.Add(titleBox);
            Controls.Add(PanelButtons.Bar("Back", (sender, e) => BackClicked?.Invoke(this, e), "Save", (sender, e) => SaveClicked?.Invoke(this, e)));
        }

        internal CaptureJob Job
        {
            get { return job; }
            set
            {
                job = value;
                if (value != null)
                    UpdateInfo(value.GetTitle(), value.GetCurrentSession() == null ? null : value.GetCurrentSession().GetTitle());
            }
        }

        internal string Title
        {
            get { return title; }
            set
            {
                title = value;
                titleBox.Text = value ?? string.Empty;
            }
        }

        internal void UpdateInfo(string pageTitle, string videoTitle)
        {
            info.Text = pageTitle + Environment.NewLine + videoTitle;
        }

        /// <summary>Takes the title as typed.</summary>
        internal void CommitEdits()
        {
            title = titleBox.Text;
        }

        internal void Reset()
        {
            Title = null;
        }
    }

    /// <summary>The cast page: what is being cast to which device.</summary>
    internal class CropPanel : Panel
    {
        private readonly Label status = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
        private CastDevice2 device;
        private bool limitedDevice;
        private EventHandler deviceChanged, closed;

        internal event EventHandler BackClicked, NextClicked, SaveClicked;

        internal CropPanel()
        {
            Controls.Add(status);
            Controls.Add(PanelButtons.Bar("Back", (sender, e) => BackClicked?.Invoke(this, e), "Close", (sender, e) => closed?.Invoke(this, e)));
        }

        internal CaptureJob Job { get; set; }

        internal CastManager CastManager { get; set; }

        internal Guid SessionId { get; set; }

        internal string StreamUrl { get; set; }

        internal CastDevice2 Device
        {
            get { return device; }
            set
            {
                device = value;
                deviceChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        internal void AddDeviceChangedHandler(EventHandler handler) { deviceChanged += handler; }

        internal void AddClosedHandler(EventHandler handler) { closed += handler; }

        internal void SetActive(bool active)
        {
            Enabled = active;
        }

        internal bool IsCasting(CastDevice2 other)
        {
            return device != null && other != null && device.GetId() == other.GetId() && device.IsCasting();
        }

        internal void PrepareCast()
        {
            status.Text = "Starting the cast...";
        }

        /// <summary>A device with limited controls is only told what to play.</summary>
        internal void SetLimitedDevice(bool limited)
        {
            limitedDevice = limited;
        }

        /// <summary>Shows what the device plays.</summary>
        internal void Reload()
        {
            status.Text = device == null ? string.Empty : "Casting " + StreamUrl + " to " + device.GetName() + (limitedDevice ? " (limited controls)" : string.Empty);
        }

        internal string GetDeviceName()
        {
            return device == null ? null : device.GetName();
        }

        internal void SetPreviewImage(Image image)
        {
            BackgroundImage = image;
        }
    }

    /// <summary>The bar under the pages: the device to cast to, save, record, cast and crop, and the last status.</summary>
    internal class BottomBar : Panel
    {
        internal delegate void SourceChangedHandler(string source, bool enabled);

        private readonly ComboBox devices = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 160, FormattingEnabled = true };
        private readonly Label status = new Label { AutoSize = true, ForeColor = Color.White };
        private CastManager castManager;
        private SourceChangedHandler sourceChanged;
        private EventHandler refreshDevices;

        /// <summary>RecordClicked's sender is the folder to record into, PlayClicked's the device to cast to.</summary>
        internal event EventHandler SaveClicked, RecordClicked, PlayClicked, CropClicked;

        internal BottomBar()
        {
            devices.Format += (sender, e) => e.Value = ((CastDevice2)e.ListItem).GetName();
            devices.SelectedIndexChanged += (sender, e) => sourceChanged?.Invoke(devices.Text, devices.SelectedItem != null);
            FlowLayoutPanel bar = new FlowLayoutPanel { Dock = DockStyle.Fill };
            bar.Controls.Add(devices);
            bar.Controls.Add(PanelButtons.Button("Refresh", (sender, e) => refreshDevices?.Invoke(this, e)));
            bar.Controls.Add(PanelButtons.Button("Save", (sender, e) => SaveClicked?.Invoke(this, e)));
            bar.Controls.Add(PanelButtons.Button("Record", (sender, e) => RecordClicked?.Invoke(ToolbarConstants.RootFolderPath, e)));
            bar.Controls.Add(PanelButtons.Button("Cast", (sender, e) =>
            {
                if (devices.SelectedItem != null)
                    PlayClicked?.Invoke(devices.SelectedItem, e);
            }));
            bar.Controls.Add(PanelButtons.Button("Crop", (sender, e) => CropClicked?.Invoke(this, e)));
            bar.Controls.Add(status);
            Controls.Add(bar);
        }

        internal void SetCastManager(CastManager manager)
        {
            castManager = manager;
        }

        internal void AddRefreshDevicesHandler(EventHandler handler) { refreshDevices += handler; }

        internal void SetSourceChangedHandler(SourceChangedHandler handler) { sourceChanged = handler; }

        /// <summary>Lists the available devices.</summary>
        internal void SetDevices(List<CastDevice2> list)
        {
            devices.Items.Clear();
            foreach (CastDevice2 device in list)
            {
                if (device.IsAvailable())
                    devices.Items.Add(device);
            }
            if (devices.Items.Count > 0)
                devices.SelectedIndex = 0;
        }

        internal void SetDiscoveryState(DeviceState state)
        {
            devices.Enabled = state == DeviceState.Found;
        }

        internal void ShowStatus(CastStatus castStatus, string title, CastDevice2 device, string message, string target)
        {
            status.Text = castStatus + ": " + title + (device == null ? string.Empty : " → " + device.GetName()) + " " + message + " " + target;
        }
    }

    internal static class PanelButtons
    {
        internal static Button Button(string text, EventHandler click)
        {
            Button button = new Button { Text = text, AutoSize = true };
            button.Click += click;
            return button;
        }

        /// <summary>A bar at the bottom with two buttons.</summary>
        internal static Control Bar(string first, EventHandler firstClick, string second, EventHandler secondClick)
        {
            FlowLayoutPanel bar = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36 };
            bar.Controls.Add(Button(first, firstClick));
            bar.Controls.Add(Button(second, secondClick));
            return bar;
        }
    }
}
