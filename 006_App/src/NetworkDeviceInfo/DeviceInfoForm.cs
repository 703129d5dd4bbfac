using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using App.Options;
using DomainSettings;
using FileExplorer;
using FileWatchUi;
using HtkJSeBvm6As3dyZ716;
using ResourceStrings;
using O10wxmXqsLI2C57QKY8;
using WelsaRio;

namespace NetworkDeviceInfo
{
    /// <summary>
    /// The settings window: one tab a settings page, a line with the server's state and the last
    /// status message, and OK / Apply / Cancel, which save the pages.
    /// </summary>
    public class DeviceInfoForm : Form
    {
        /// <summary>The open window, which the pages reach through HostBridge.InputState.</summary>
        internal static DeviceInfoForm gm1DuvokIKH;

        /// <summary>Where the saved items (captured pages and videos) are kept.</summary>
        internal static readonly string SavedItemsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ValnoTo", "Saved");

        internal readonly TabControl Pages = new TabControl { Dock = DockStyle.Fill };
        private readonly List<Action> saves = new List<Action>();
        private readonly Label serverState = new Label { AutoSize = true, Dock = DockStyle.Left };
        private readonly Label status = new Label { AutoSize = true, Dock = DockStyle.Left };
        private readonly Button applyButton = new Button { Text = "Apply", Dock = DockStyle.Right, Enabled = false };
        private readonly Timer serviceTimer = new Timer { Interval = 1000 };

        public DeviceInfoForm()
        {
            Text = "Settings";
            Width = 720;
            Height = 560;
            var okButton = new Button { Text = "OK", Dock = DockStyle.Right, DialogResult = DialogResult.OK };
            var cancelButton = new Button { Text = "Cancel", Dock = DockStyle.Right, DialogResult = DialogResult.Cancel };
            okButton.Click += (sender, e) => { Apply(); Close(); };
            cancelButton.Click += (sender, e) => Close();
            applyButton.Click += (sender, e) => DisableActionAndApply();
            var bar = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            bar.Controls.AddRange(new Control[] { status, serverState, okButton, cancelButton, applyButton });
            Controls.Add(Pages);
            Controls.Add(bar);
            AcceptButton = okButton;
            CancelButton = cancelButton;
            serviceTimer.Tick += (sender, e) => CheckServiceAvailability();

            var pluginList = new PluginManagerUi.PluginListControl { Dock = DockStyle.Fill };
            var channels = new MessagePanels.NoticePanel { Dock = DockStyle.Top, AutoSize = true };
            var plugins = new RenraDexPluginManager.PluginHost2(pluginList, channels);
            plugins.StateChanged += plugin => MarkChanged();
            var pluginsPage = new Panel();
            pluginsPage.Controls.AddRange(new Control[] { pluginList, channels });
            AddPage("Plug-ins", pluginsPage, () => { plugins.UpdateEnabledStates(); plugins.ApplyEnabledStates(); });
            plugins.ScanPlugins();
            plugins.ReloadPlugins();

            var mediaFolders = new FileWatchPanel();
            mediaFolders.SetMasterChecked(true);
            mediaFolders.SettingsChanged += (sender, e) => MarkChanged();
            AddPage("Media folders", mediaFolders, mediaFolders.SaveSettings);

            var activation = new Activation2.ActivationForm { Dock = DockStyle.Fill };
            activation.SetLicenseChecker(Licensing.LicenseValidator.GetInstance());
            activation.SetLicenseStore(Licensing.LicenseValidator.GetInstance());
            activation.SetWebsiteUrl(WebRequests.WebRequestHelper.ServiceUrl("Website"));
            activation.SetBuyUrl(WebRequests.WebRequestHelper.ServiceUrl("Buy"));
            activation.SetPurchaseUrl(WebRequests.WebRequestHelper.ServiceUrl("Purchase"));
            activation.SetForumUrl(WebRequests.WebRequestHelper.ServiceUrl("Forum"));
            activation.SetHelpUrl(WebRequests.WebRequestHelper.ServiceUrl("Help"));
            activation.SetContactUrl(WebRequests.WebRequestHelper.ServiceUrl("Contact"));
            var feature = new ProductActivation.Ui.ActivationPanel { Dock = DockStyle.Bottom };
            feature.ConfigurationChanged += (sender, e) => MarkChanged();
            var activationPage = new Panel();
            activationPage.Controls.AddRange(new Control[] { activation, feature });
            AddPage("Activation", activationPage, feature.SaveSettings);

            var systemCheck = new SpeedTestApp.SpeedTestForm();
            systemCheck.ServerName = "ValnoTo Server";
            systemCheck.UpdateUrl = WebRequests.WebRequestHelper.ServiceUrl("UpdateUrl");
            systemCheck.UpdateChannel = "ValnoToServer.exe";
            systemCheck.DownloadBaseUrl = WebRequests.WebRequestHelper.ServiceUrl("SpeedTest");
            AddPage("System check", systemCheck, () => { });

            var options = new OptionsPanel();
            options.optionChanged += (sender, e) => MarkChanged();
            AddPage("Options", options, () => SettingsStore.SetValue(StringTable.Get(12332), StringTable.Get(60980), options.IsEnabled() ? 1 : 0));

            var amazonSite = new AmazonDomainSelector();
            amazonSite._domainChanged += (sender, e) => MarkChanged();
            AddPage("Amazon site", amazonSite, () => AmazonDomainConfig.GetInstance().SetDomain(amazonSite.GetSelectedDomain()));

            var savedItems = new FileBrowserControl(SavedItemsFolder);
            savedItems.Changed += (sender, e) => MarkChanged();
            AddPage("Saved items", savedItems, savedItems.ApplyPendingDeletions);
            Load += (sender, e) => { gm1DuvokIKH = this; CheckServiceAvailability(); serviceTimer.Start(); };
        }

        /// <summary>
        /// Adds a settings page; save runs on OK and Apply once the page has been shown (a page reads its stored
        /// values when it loads), changed enables Apply.
        /// </summary>
        internal void AddPage(string title, Control page, Action save)
        {
            page.Dock = DockStyle.Fill;
            var tab = new TabPage(title);
            tab.Controls.Add(page);
            Pages.TabPages.Add(tab);
            saves.Add(() => { if (page.Created) save(); });
        }

        /// <summary>Marks the pages changed, so that Apply has something to save.</summary>
        internal void MarkChanged()
        {
            applyButton.Enabled = true;
        }

        private void Apply()
        {
            foreach (Action save in saves)
                save();
            applyButton.Enabled = false;
        }

        /// <summary>Shows whether the server runs.</summary>
        internal void CheckServiceAvailability()
        {
            using (ServiceController sc = new ServiceController("ValnoTo Server"))
                serverState.Text = "ValnoTo Server: " + sc.Status + "   ";
        }

        /// <summary>Shows a status message.</summary>
        internal void LogMessage(string message)
        {
            status.Text = message;
        }

        /// <summary>True while changes wait to be applied.</summary>
        internal bool GetBusyState()
        {
            return applyButton.Enabled;
        }

        /// <summary>Saves the pages and disables Apply until the next change.</summary>
        internal void DisableActionAndApply()
        {
            Apply();
        }

        /// <summary>Writes a line to the product's log.</summary>
        internal static void JvqDZsOTMjA(string message)
        {
            Diagnostics3.LogWriter.Write(message);
        }
    }
}
