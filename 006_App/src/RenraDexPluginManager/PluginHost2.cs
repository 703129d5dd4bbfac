/*
 * Manages the settings panels for catalog entries and the add-on plugins shown in the plugin list
 * UI. ScanPlugins builds one settings panel per usable catalog entry. ReloadPlugins fills a
 * staging list from loader and script callbacks, then turns each staged entry into a list control
 * paired with its plugin entry. Execute copies dropped files or unpacks packages into the plugins
 * folder and then reloads. Panel and control events are either forwarded through this host's own
 * events or answered here with message boxes. ShowPluginDialog reorders toolbar entries, marking
 * plugin names with a string-table prefix so they stay apart from catalog names.
 */
namespace RenraDexPluginManager
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Security.Cryptography;
    using System.Windows.Forms;
    using DXJQ9orTJHgFBNVx5ue;
    using Registration;
    using MessagePanels;

    internal class PluginHost2
    {
        /// <summary>
        /// Raised from OnPluginFailed with the failing plugin's id and the exception taken from the
        /// unhandled-exception arguments.
        /// </summary>
        internal event PluginErrorHandler PluginError;
        /// <summary>
        /// Re-raised whenever a settings panel or a plugin control reports a state change; it
        /// carries the same PluginBase argument.
        /// </summary>
        internal event a41cOhmwQ9cqoxQoZTC.LoginRequestHandler StateChanged;
        /// <summary>
        /// Re-raised when a plugin's list control reports a failure, passing on that control and
        /// the exception.
        /// </summary>
        internal event PluginFailedHandler PluginFailed;
        /// <summary>
        /// Each store has exactly one panel here, because AddSettingsStore fills this map and
        /// settingsStores together; UpdateEnabledStates relies on that pairing when it looks up the
        /// panel.
        /// </summary>
        private readonly Dictionary<BIZTv0nIwfVniK7fycy.SettingsStore, LoginDialog.LoginPanel> settingsPanels;
        private readonly List<BIZTv0nIwfVniK7fycy.SettingsStore> settingsStores;
        /// <summary>
        /// Staging list that the loader callbacks append to under a lock on the list itself;
        /// ReloadPlugins clears it and then copies its entries into plugins.
        /// </summary>
        private readonly List<iTa7rYmFkV8nZhLEPan.PluginInfo2> loadedPlugins;
        /// <summary>
        /// Plugins actually shown in the list. AddPluginHost fills this together with
        /// pluginControls, and ReloadPlugins clears both at the same time.
        /// </summary>
        private readonly List<iTa7rYmFkV8nZhLEPan.PluginInfo2> plugins;
        private readonly Dictionary<iTa7rYmFkV8nZhLEPan.PluginInfo2, Login.LoginControl> pluginControls;
        private NoticePanel noticePanel;
        private PluginManagerUi.PluginListControl pluginList;
        internal delegate void PluginErrorHandler(string plugin, Exception ex);
        internal delegate void PluginFailedHandler(Login.LoginControl item, Exception e);

        /// <summary>
        /// Every collection is created before the list control gets this presenter, so any call the
        /// control makes back into the host finds the collections already in place.
        /// </summary>
        internal PluginHost2(PluginManagerUi.PluginListControl pluginList, NoticePanel noticePanel)
        {
            this.settingsPanels = new Dictionary<BIZTv0nIwfVniK7fycy.SettingsStore, LoginDialog.LoginPanel>();
            this.settingsStores = new List<BIZTv0nIwfVniK7fycy.SettingsStore>();
            this.loadedPlugins = new List<iTa7rYmFkV8nZhLEPan.PluginInfo2>();
            this.plugins = new List<iTa7rYmFkV8nZhLEPan.PluginInfo2>();
            this.pluginControls = new Dictionary<iTa7rYmFkV8nZhLEPan.PluginInfo2, Login.LoginControl>();
            this.pluginList = pluginList;
            this.noticePanel = noticePanel;
            pluginList.SetPresenter(this);
        }

        /// <summary>
        /// Returns the live list rather than a copy, so a caller that changes it also changes what
        /// UpdateEnabledStates walks over.
        /// </summary>
        internal List<BIZTv0nIwfVniK7fycy.SettingsStore> GetPluginTypes()
        {
            return this.settingsStores;
        }

        /// <summary>
        /// Also the live list. ReloadPlugins empties and refills it in place, so a held reference
        /// sees each reload.
        /// </summary>
        internal List<iTa7rYmFkV8nZhLEPan.PluginInfo2> Plugins
        {
            get
            {
                return this.plugins;
            }
        }

        /// <summary>
        /// CreateIfValid is expected to give back either a SettingsStore or something else; an
        /// entry that isn't a SettingsStore (including null) is skipped without comment, so only
        /// usable catalog entries get a panel.
        /// </summary>
        internal void ScanPlugins()
        {
            foreach (ComponentDescriptor descriptor in Channels.ChannelCatalog.Data)
            {
                BIZTv0nIwfVniK7fycy.SettingsStore store = Registration.InstanceFactory.CreateIfValid(descriptor) as BIZTv0nIwfVniK7fycy.SettingsStore;
                if (store != null)
                {
                    AddSettingsStore(store);
                }
            }
        }

        /// <summary>
        /// Both panel events are wired before the panel is shown, so the first change or login
        /// attempt already reaches OnStateChanged or OnLoginAttempt. Dictionary.Add throws
        /// ArgumentException if the same store is added twice.
        /// </summary>
        private void AddSettingsStore(BIZTv0nIwfVniK7fycy.SettingsStore store)
        {
            LoginDialog.LoginPanel panel = new LoginDialog.LoginPanel(store);
            panel.SettingsChanged += new a41cOhmwQ9cqoxQoZTC.LoginRequestHandler(this.OnStateChanged);
            panel.LoginAttempted += new BG8XbMmpPw0d5K2yGP0.LoginAttemptHandler(this.OnLoginAttempt);
            this.settingsStores.Add(store);
            this.settingsPanels.Add(store, panel);
            this.noticePanel.AddItem(panel);
        }

        /// <summary>
        /// Each store is refreshed first and then its Enabled flag is set from its panel's
        /// remember-me state. The indexer would throw KeyNotFoundException for a store with no
        /// panel, but AddSettingsStore always registers the two together.
        /// </summary>
        internal void UpdateEnabledStates()
        {
            foreach (BIZTv0nIwfVniK7fycy.SettingsStore store in this.settingsStores)
            {
                store.Refresh();
                store.Enabled = this.settingsPanels[store].GetRememberMe();
            }
        }

        /// <summary>
        /// Turns saved toolbar names back into items. Empty names are skipped. A name starting with
        /// the plugin prefix is matched against prefix plus each plugin's Name, and the first hit
        /// is used. Any other name must equal a catalog descriptor's Name and that descriptor must
        /// report IsAvailable. Names with no match are dropped. For example, a plugin named Foo
        /// matches only the entry made of the prefix followed by Foo. The last constructor argument
        /// is false for plugin items and true for catalog items.
        /// </summary>
        private List<Model.ToolbarItem> BuildToolbarItems(string[] names)
        {
            List<Model.ToolbarItem> items = new List<Model.ToolbarItem>();
            foreach (string name in names)
            {
                if (name.Length != 0)
                {
                    if (name.StartsWith(ResourceStrings.StringTable.Get(12644)))
                    {
                        foreach (iTa7rYmFkV8nZhLEPan.PluginInfo2 plugin in this.plugins)
                        {
                            if (ResourceStrings.StringTable.Get(12644) + plugin.Name == name)
                            {
                                items.Add(new Model.ToolbarItem(plugin.Name, plugin.GetIcon(), plugin.Enabled, false));
                                break;
                            }
                        }
                    }
                    else
                    {
                        foreach (ComponentDescriptor descriptor in Channels.ChannelCatalog.Data)
                        {
                            if (descriptor.Name == name && descriptor.IsAvailable())
                            {
                                items.Add(new Model.ToolbarItem(descriptor.Name, descriptor.GetToolbarImage(), descriptor.Enabled, true));
                                break;
                            }
                        }
                    }
                }
            }
            return items;
        }

        /// <summary>
        /// Builds two lists for the reorder form: the available names, which are every catalog name
        /// plus every prefixed plugin name, and the ordered names, which are the saved toolbar
        /// order plus any prefixed plugin name not yet in it. Plugins with no saved position
        /// therefore show up at the end. Any exception is logged and not rethrown.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "stringencryption", Exclude = false)]
        internal void ShowPluginDialog(IWin32Window owner)
        {
            Diagnostics3.LogWriter.Write(ResourceStrings.StringTable.Get(102262));
            try
            {
                List<string> availableNames = new List<string>(Channels.ChannelCatalog.GetChannelNames());

                using (List<iTa7rYmFkV8nZhLEPan.PluginInfo2>.Enumerator enumerator = this.plugins.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        iTa7rYmFkV8nZhLEPan.PluginInfo2 current = enumerator.Current;
                        availableNames.Add(ResourceStrings.StringTable.Get(12644) + current.Name);
                    }
                }

                List<string> orderedNames = new List<string>(Channels.ChannelCatalog.GetToolbarOrder());

                using (List<iTa7rYmFkV8nZhLEPan.PluginInfo2>.Enumerator enumerator = this.plugins.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        iTa7rYmFkV8nZhLEPan.PluginInfo2 current = enumerator.Current;
                        // The Contains check stops a plugin that already has a saved position from
                        // being added again at the end.
                        if (!orderedNames.Contains(ResourceStrings.StringTable.Get(12644) + current.Name))
                        {
                            orderedNames.Add(ResourceStrings.StringTable.Get(12644) + current.Name);
                        }
                    }
                }

                using (ListReorder.ItemOrderForm orderForm = new ListReorder.ItemOrderForm(this.BuildToolbarItems(orderedNames.ToArray()), this.BuildToolbarItems(availableNames.ToArray())))
                {
                    DialogResult dialogResult = orderForm.ShowDialog(owner);
                    // Nothing is saved unless the dialog closes with OK. When the form reports
                    // HasChanges, the catalog's toolbar order is reset; in the other case the
                    // form's items are written back in their current order.
                    if (dialogResult == DialogResult.OK)
                    {
                        if (orderForm.HasChanges)
                        {
                            Channels.ChannelCatalog.ResetToolbarOrder();
                        }
                        else
                        {
                            List<string> resultNames = new List<string>(orderForm.ResultItems.Count);
                            foreach (Model.ToolbarItem current in orderForm.ResultItems)
                            {
                                // A checked item is saved under its bare name and an unchecked one
                                // under the plugin prefix plus its name, so BuildToolbarItems
                                // looks the two kinds up in different sources the next time.
                                resultNames.Add((current.IsChecked() ? string.Empty : ResourceStrings.StringTable.Get(12644)) + current.Name);
                            }
                            Channels.ChannelCatalog.SaveToolbarOrder(resultNames.ToArray());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Diagnostics3.LogWriter.Write(ResourceStrings.StringTable.Get(102326) + ex);
            }
        }

        private Image GetProviderImage(string path)
        {
            return WelsaRio.RenraDexResources.GetProviderImage(path);
        }

        /// <summary>
        /// Log lines written through this method carry one string-table prefix; ReloadPlugins also
        /// sets it as the plugin loader's static log handler.
        /// </summary>
        private void LogPlugin(string msg)
        {
            Diagnostics3.LogWriter.Write(ResourceStrings.StringTable.Get(102394) + msg);
        }

        /// <summary>
        /// Same pattern as LogPlugin with a different prefix; ReloadPlugins sets it as the script
        /// loader's log handler.
        /// </summary>
        private void LogScript(string msg)
        {
            Diagnostics3.LogWriter.Write(ResourceStrings.StringTable.Get(102432) + msg);
        }

        /// <summary>
        /// Loader completion callback. The whole body runs under a lock on loadedPlugins because
        /// several loads can append to that list. Loaded and Reloaded add an entry built from the
        /// loader's settings. Error and Invalid add one placeholder type built from the plugin
        /// path, and Incompatible adds another. Any other state adds nothing.
        /// </summary>
        private void OnPluginLoaded(e2TVM8nuanNPYQriNyj.Logger<PluginLoading.PluginLoader> result, Exception exception)
        {
            PluginLoading.PluginLoader loader = (PluginLoading.PluginLoader)result;
            // The name used in log text is the file name without its extension; for example a
            // plugin path ending in Foo.dll logs as Foo.
            string pluginName = Path.GetFileNameWithoutExtension(loader.GetPluginPath());
            e2TVM8nuanNPYQriNyj.Logger<PluginLoading.PluginLoader>.LogLevel state;
            lock (this.loadedPlugins)
            {
                state = loader.GetState();
                try
                {
                    switch (state)
                    {
                        case e2TVM8nuanNPYQriNyj.Logger<PluginLoading.PluginLoader>.LogLevel.Loaded:
                            this.loadedPlugins.Add(new aZFMUwy1Pjo781fw4TE.xEFbVDyBAXKUSyfck8h(loader.GetSettings()));
                            break;
                        case e2TVM8nuanNPYQriNyj.Logger<PluginLoading.PluginLoader>.LogLevel.Reloaded:
                            this.loadedPlugins.Add(new aZFMUwy1Pjo781fw4TE.xEFbVDyBAXKUSyfck8h(loader.GetSettings()));
                            break;
                        case e2TVM8nuanNPYQriNyj.Logger<PluginLoading.PluginLoader>.LogLevel.Error:
                            LogPlugin(ResourceStrings.StringTable.Get(102470) + pluginName + ResourceStrings.StringTable.Get(102540) + exception);
                            this.loadedPlugins.Add(new v8P4gJyuifI2Yse3Vsx.lXHpYgyhXj4lRj9Vcg7(loader.GetPluginPath()));
                            break;
                        case e2TVM8nuanNPYQriNyj.Logger<PluginLoading.PluginLoader>.LogLevel.Incompatible:
                            LogPlugin(ResourceStrings.StringTable.Get(102550) + pluginName);
                            this.loadedPlugins.Add(new qIX4i6yTR20AqfbFBPl.DUd803yyjIkRVm2AFXx(loader.GetPluginPath()));
                            break;
                        case e2TVM8nuanNPYQriNyj.Logger<PluginLoading.PluginLoader>.LogLevel.Invalid:
                            LogPlugin(ResourceStrings.StringTable.Get(102618) + pluginName);
                            this.loadedPlugins.Add(new v8P4gJyuifI2Yse3Vsx.lXHpYgyhXj4lRj9Vcg7(loader.GetPluginPath()));
                            break;
                    }
                }
                catch (Exception ex2)
                {
                    LogPlugin(ResourceStrings.StringTable.Get(102702) + pluginName + ResourceStrings.StringTable.Get(12326) + state + ResourceStrings.StringTable.Get(102836) + ex2);
                    try
                    {
                        if (state == e2TVM8nuanNPYQriNyj.Logger<PluginLoading.PluginLoader>.LogLevel.Reloaded || state == e2TVM8nuanNPYQriNyj.Logger<PluginLoading.PluginLoader>.LogLevel.Loaded)
                        {
                            LogPlugin(ResourceStrings.StringTable.Get(102848) + pluginName + ResourceStrings.StringTable.Get(102904));
                            this.loadedPlugins.Add(new v8P4gJyuifI2Yse3Vsx.lXHpYgyhXj4lRj9Vcg7(loader.GetPluginPath()));
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Script counterpart of OnPluginLoaded. The entry is built outside the lock, and only the
        /// append to loadedPlugins is locked. If none of the switch cases applies, plugin stays
        /// null and nothing is added.
        /// </summary>
        private void OnScriptLoaded(e2TVM8nuanNPYQriNyj.Logger<ScriptCatalog.ScriptFile> result, Exception exception)
        {
            ScriptCatalog.ScriptFile script = (ScriptCatalog.ScriptFile)result;
            string scriptName = Path.GetFileNameWithoutExtension(script.GetPath());
            e2TVM8nuanNPYQriNyj.Logger<ScriptCatalog.ScriptFile>.LogLevel state = script.GetState();
            iTa7rYmFkV8nZhLEPan.PluginInfo2 plugin = null;
            try
            {
                switch (state)
                {
                    case e2TVM8nuanNPYQriNyj.Logger<ScriptCatalog.ScriptFile>.LogLevel.Loaded:
                        plugin = new qpfb4IyxDUu9rFpC5ff.zLIMqEyXpTmb59yjaSX(script.GetScript());
                        break;
                    case e2TVM8nuanNPYQriNyj.Logger<ScriptCatalog.ScriptFile>.LogLevel.Reloaded:
                        plugin = new qpfb4IyxDUu9rFpC5ff.zLIMqEyXpTmb59yjaSX(script.GetScript());
                        break;
                    case e2TVM8nuanNPYQriNyj.Logger<ScriptCatalog.ScriptFile>.LogLevel.Error:
                        LogScript(ResourceStrings.StringTable.Get(102932) + scriptName + ResourceStrings.StringTable.Get(102540) + exception);
                        plugin = new dUBPdeymDYEaZxUR4vl.goRnf3yLjwOuiS5S79N(script.GetPath());
                        break;
                    case e2TVM8nuanNPYQriNyj.Logger<ScriptCatalog.ScriptFile>.LogLevel.Incompatible:
                        LogScript(ResourceStrings.StringTable.Get(103002) + scriptName);
                        plugin = new CGMjV4yCWEdpcw6uj7d.aDauloy9QaGpEQEwVPC(script.GetPath());
                        break;
                    case e2TVM8nuanNPYQriNyj.Logger<ScriptCatalog.ScriptFile>.LogLevel.Invalid:
                        LogScript(ResourceStrings.StringTable.Get(103070) + scriptName);
                        plugin = new dUBPdeymDYEaZxUR4vl.goRnf3yLjwOuiS5S79N(script.GetPath());
                        break;
                }
            }
            catch (Exception ex2)
            {
                LogScript(ResourceStrings.StringTable.Get(102702) + scriptName + ResourceStrings.StringTable.Get(12326) + state + ResourceStrings.StringTable.Get(102836) + ex2);
                try
                {
                    if (state == e2TVM8nuanNPYQriNyj.Logger<ScriptCatalog.ScriptFile>.LogLevel.Reloaded || state == e2TVM8nuanNPYQriNyj.Logger<ScriptCatalog.ScriptFile>.LogLevel.Loaded)
                    {
                        LogPlugin(ResourceStrings.StringTable.Get(103154) + scriptName + ResourceStrings.StringTable.Get(102904));
                        plugin = new dUBPdeymDYEaZxUR4vl.goRnf3yLjwOuiS5S79N(script.GetPath());
                    }
                }
                catch
                {
                }
            }
            // Locks on the same object as OnPluginLoaded, so script and plugin callbacks never
            // append to the shared list at the same time.
            lock (this.loadedPlugins)
            {
                if (plugin != null)
                    this.loadedPlugins.Add(plugin);
            }
        }

        /// <summary>
        /// Rebuilds all plugin state. A single settings service instance is registered with both
        /// registries. The staging list, the shown plugins, their controls and the UI items are
        /// cleared. Plugins and then scripts are loaded through the callbacks above. Each staged
        /// entry then gets a list control. Any exception outside the per-entry loop is logged with
        /// only its message and is not rethrown.
        /// </summary>
        internal void ReloadPlugins()
        {
            try
            {
                tqSpdimWO23W0rYj46a.eOaP4Bm8Mf85jg4N0AE settingsService = new tqSpdimWO23W0rYj46a.eOaP4Bm8Mf85jg4N0AE();
                PluginBootstrap.RegistryBootstrap.RegisterPlugins();
                PluginBootstrap.RegistryBootstrap.Instance.RegisterService(typeof(WelsaRio.RenraDex.Plugin.SettingsService), settingsService);
                pPnW6ZnBbKYaFHP3qTw.AltRegistryBootstrap.RegisterPlugins();
                pPnW6ZnBbKYaFHP3qTw.AltRegistryBootstrap.Instance.RegisterService(typeof(WelsaRio.RenraDex.Plugin.SettingsService), settingsService);
                this.loadedPlugins.Clear();
                this.plugins.Clear();
                this.pluginControls.Clear();
                this.pluginList.ClearPluginItems();
                // The static Log handler is set before the load starts, so messages from the
                // loader during this load go to LogPlugin.
                e2TVM8nuanNPYQriNyj.Logger<PluginLoading.PluginLoader>.Log = new e2TVM8nuanNPYQriNyj.Logger<PluginLoading.PluginLoader>.LogHandler(this.LogPlugin);
                PluginLoading.PluginLoader.LoadPluginsFromDirectory(KIogVknXVr1sDumHtKO.PluginHostConfig.J3DF008vE3,
                    Sandbox.SandboxManager.SecurityZone.MyComputer, 30, new e2TVM8nuanNPYQriNyj.Logger<PluginLoading.PluginLoader>.LoadCompleteHandler(OnPluginLoaded),
                    new PluginLoading.PluginLoader.PluginFailedHandler(OnPluginFailed));
                e2TVM8nuanNPYQriNyj.Logger<ScriptCatalog.ScriptFile>.Log = new e2TVM8nuanNPYQriNyj.Logger<ScriptCatalog.ScriptFile>.LogHandler(this.LogScript);
                ScriptCatalog.ScriptFile.LoadAll(30, new e2TVM8nuanNPYQriNyj.Logger<ScriptCatalog.ScriptFile>.LoadCompleteHandler(this.OnScriptLoaded), null);
                GC.Collect();
                GC.WaitForPendingFinalizers();
                // This loop reads whatever the callbacks have placed in loadedPlugins by the time
                // the two load calls return.
                using (List<iTa7rYmFkV8nZhLEPan.PluginInfo2>.Enumerator enumerator = this.loadedPlugins.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        iTa7rYmFkV8nZhLEPan.PluginInfo2 current = enumerator.Current;
                        try
                        {
                            this.AddPluginHost(current);
                        }
                        catch (Exception ex)
                        {
                            Diagnostics3.LogWriter.Write(ResourceStrings.StringTable.Get(103210) + current.GetIdentifier() + ResourceStrings.StringTable.Get(70542) + current.Module + ResourceStrings.StringTable.Get(103264) + ex);
                            this.AddPluginHost(new v8P4gJyuifI2Yse3Vsx.lXHpYgyhXj4lRj9Vcg7(current.Module));
                        }
                    }
                }
                // The list is arranged only when at least one plugin was added, and it receives
                // the paired plugin and control collections.
                if (this.plugins.Count != 0)
                {
                    this.pluginList.ArrangePluginItems(this.plugins, this.pluginControls);
                }
            }
            catch (Exception ex)
            {
                Diagnostics3.LogWriter.Write(ResourceStrings.StringTable.Get(103320) + ex.Message);
            }
        }

        /// <summary>
        /// Logs the name and version, creates the plugin's list control and wires its four events.
        /// ResetRequested starts a full ReloadPlugins, so a control can trigger the rebuild that
        /// throws it away. The map uses the indexer, so a duplicate entry replaces the earlier
        /// control while the plugins list keeps both copies.
        /// </summary>
        private void AddPluginHost(iTa7rYmFkV8nZhLEPan.PluginInfo2 pluginhost)
        {
            string[] parts = new string[5];
            parts[0] = ResourceStrings.StringTable.Get(103388);
            parts[1] = pluginhost.Name;
            parts[2] = ResourceStrings.StringTable.Get(70542);
            parts[3] = pluginhost.Version;
            parts[4] = ResourceStrings.StringTable.Get(16840);
            Diagnostics3.LogWriter.Write(string.Concat(parts));
            Login.LoginControl control = new Login.LoginControl(pluginhost);
            control.LoginRequested += new a41cOhmwQ9cqoxQoZTC.LoginRequestHandler(OnStateChanged);
            control.MessageRaised += new BG8XbMmpPw0d5K2yGP0.LoginAttemptHandler(OnLoginAttempt);
            control.ResetRequested += new Q3cdwFmPUJI1L4TNmhP.PlainNotificationHandler(ReloadPlugins);
            control.PluginFailed += new PluginFailedHandler(OnLoginControlFailed);
            this.plugins.Add(pluginhost);
            this.pluginControls[pluginhost] = control;
        }

        /// <summary>
        /// The cast throws InvalidCastException if the unhandled-exception object isn't an
        /// Exception. The event is raised only when it has subscribers.
        /// </summary>
        private void OnPluginFailed(string id, object enabled, UnhandledExceptionEventArgs e)
        {
            Exception arg = (Exception)e.ExceptionObject;
            if (this.PluginError != null)
            {
                this.PluginError(id, arg);
            }
        }

        private void OnStateChanged(Plugins2.PluginBase e)
        {
            if (this.StateChanged != null)
            {
                this.StateChanged(e);
            }
        }

        private void OnLoginControlFailed(Login.LoginControl item, Exception e)
        {
            if (this.PluginFailed != null)
            {
                this.PluginFailed(item, e);
            }
        }

        /// <summary>
        /// Plugin counterpart of UpdateEnabledStates: each plugin is refreshed, then Enabled is set
        /// from its control's RememberMe. This depends on AddPluginHost having created a control
        /// for every plugin in the list.
        /// </summary>
        internal void ApplyEnabledStates()
        {
            foreach (iTa7rYmFkV8nZhLEPan.PluginInfo2 plugin in this.plugins)
            {
                plugin.Refresh();
                plugin.Enabled = this.pluginControls[plugin].RememberMe;
            }
        }

        /// <summary>
        /// The folder is a fixed string-table name under the application's assembly folder;
        /// InstallFile and InstallPackage install into it.
        /// </summary>
        internal string GetPluginsFolder()
        {
            return Path.Combine(AppEnvironment.AccountFlags.GetAssemblyFolder(), ResourceStrings.StringTable.Get(95040));
        }

        /// <summary>
        /// Files are installed one at a time in order, and the plugins are reloaded only after all
        /// of them succeed. The first failure stops the loop, so files earlier in the array stay
        /// installed while later ones are skipped, and the user gets one error box.
        /// </summary>
        internal void Execute(string[] files)
        {
            try
            {
                string[] array = files;
                for (int i = 0; i < array.Length; i++)
                {
                    string text = array[i];
                    this.InstallFile(text);
                }
                Diagnostics3.LogWriter.Write(ResourceStrings.StringTable.Get(103406));
                this.ReloadPlugins();
                MessageBox.Show(ResourceStrings.StringTable.Get(103482), ResourceStrings.StringTable.Get(103704), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            catch (Exception ex)
            {
                Diagnostics3.LogWriter.Write(ResourceStrings.StringTable.Get(103736) + ex);
                // An extra string-table piece goes into the message whenever the array length
                // isn't exactly one, so an empty array is worded like several files.
                MessageBox.Show(ResourceStrings.StringTable.Get(103812) + ((files.Length != 1) ? ResourceStrings.StringTable.Get(4058) : string.Empty) + ResourceStrings.StringTable.Get(69896) + ex.Message, ResourceStrings.StringTable.Get(103704), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        /// <summary>
        /// A path ending in one string-table suffix is treated as a package and unpacked. Any other
        /// file is copied directly into the plugins folder, or into a fixed subfolder of it when
        /// the file ends with one of two other suffixes. The suffix checks lower-case the path
        /// first, so they ignore case.
        /// </summary>
        private void InstallFile(string filePath)
        {
            Diagnostics3.LogWriter.Write(ResourceStrings.StringTable.Get(103882) + filePath);
            if (!filePath.ToLower().EndsWith(ResourceStrings.StringTable.Get(102250)))
            {
                FileInfo fileInfo = new FileInfo(filePath);
                string text = this.GetPluginsFolder();
                if (filePath.ToLower().EndsWith(ResourceStrings.StringTable.Get(95372)) || filePath.ToLower().EndsWith(ResourceStrings.StringTable.Get(95418)))
                {
                    text = Path.Combine(text, ResourceStrings.StringTable.Get(95152));
                }
                this.CopyIfChanged(fileInfo, text);
                return;
            }
            this.InstallPackage(filePath);
        }

        /// <summary>
        /// Skips the copy when the target already exists and its MD5 hash equals the source's. Both
        /// files are read fully into memory to hash them. Otherwise the target folder is created if
        /// needed and the file is copied, overwriting any existing file with the same name.
        /// </summary>
        private void CopyIfChanged(FileInfo file, string targetFolder)
        {
            string targetPath = Path.Combine(targetFolder, file.Name);
            if (File.Exists(targetPath))
            {
                using (MD5 md5 = MD5.Create())
                {
                    byte[] existingHash = md5.ComputeHash(File.ReadAllBytes(targetPath));
                    byte[] newHash = md5.ComputeHash(File.ReadAllBytes(file.FullName));
                    if (this.BytesEqual(existingHash, newHash))
                    {
                        Diagnostics3.LogWriter.Write(ResourceStrings.StringTable.Get(103950) + file.Name + ResourceStrings.StringTable.Get(103998));
                        return;
                    }
                }
            }
            if (!Directory.Exists(targetFolder))
            {
                Directory.CreateDirectory(targetFolder);
            }
            Diagnostics3.LogWriter.Write(ResourceStrings.StringTable.Get(104080) + file.Name + ResourceStrings.StringTable.Get(104106) + targetFolder);
            File.Copy(file.FullName, targetPath, true);
        }

        /// <summary>
        /// Copies the files at the top level of the source folder and the files directly inside
        /// each first-level subfolder, the latter into a subfolder of the same name under the
        /// target. Folders nested deeper are not visited.
        /// </summary>
        private void CopyDirectory(string sourceFolder, string targetFolder)
        {
            string[] files = Directory.GetFiles(sourceFolder);
            foreach (string text in files)
            {
                FileInfo file = new FileInfo(text);
                this.CopyIfChanged(file, targetFolder);
            }
            string[] directories = Directory.GetDirectories(sourceFolder);
            for (int j = 0; j < directories.Length; j++)
            {
                string subFolder = directories[j];
                string[] subFiles = Directory.GetFiles(subFolder);
                for (int k = 0; k < subFiles.Length; k++)
                {
                    string text2 = subFiles[k];
                    FileInfo subFile = new FileInfo(text2);
                    this.CopyIfChanged(subFile, Path.Combine(targetFolder, new DirectoryInfo(subFolder).Name));
                }
            }
        }

        /// <summary>
        /// The package is treated as a 512-byte header followed by a zip archive. Everything after
        /// the header is copied in 32000-byte chunks into a temporary file, which is then unzipped
        /// into a subfolder of a new folder in the temp directory named by a GUID. Files from one
        /// fixed folder inside the archive are copied into the plugins folder. The temporary folder
        /// is deleted only when every step succeeds; on failure the error is logged and rethrown to
        /// Execute.
        /// </summary>
        private void InstallPackage(string packagePath)
        {
            try
            {
                string path = System.IO.Path.GetTempPath() + Guid.NewGuid();
                DirectoryInfo directoryInfo = Directory.CreateDirectory(path);
                string text = Path.Combine(directoryInfo.FullName, ResourceStrings.StringTable.Get(104118));
                DirectoryInfo directoryInfo2 = directoryInfo.CreateSubdirectory(ResourceStrings.StringTable.Get(104138));
                using (FileStream fileStream = File.OpenRead(packagePath))
                {
                    fileStream.Seek(512L, SeekOrigin.Begin);
                    using (FileStream fileStream2 = File.Create(text))
                    {
                        using (BinaryWriter binaryWriter = new BinaryWriter(fileStream2))
                        {
                            using (BinaryReader binaryReader = new BinaryReader(fileStream))
                            {
                                byte[] buffer = new byte[32000];
                                int num;
                                while ((num = binaryReader.Read(buffer, 0, buffer.Length)) > 0)
                                {
                                    binaryWriter.Write(buffer, 0, num);
                                }
                            }
                        }
                    }
                }
                using (Ionic.Zip.ZipFile zipFile = Ionic.Zip.ZipFile.Read(text))
                {
                    foreach (Ionic.Zip.ZipEntry current in zipFile)
                    {
                        // Each entry's target path is checked before extraction, and an entry
                        // whose resolved path lies outside the extraction folder is skipped.
                        string entryPath = Path.Combine(directoryInfo2.FullName, current.FileName);
                        if (!IsInsideFolder(directoryInfo2.FullName, entryPath))
                        {
                            continue;
                        }
                        current.Extract(directoryInfo2.FullName, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
                        // Attributes are reset to Normal so later overwrites and the recursive
                        // Directory.Delete do not fail on read-only files.
                        File.SetAttributes(entryPath, FileAttributes.Normal);
                    }
                }
                string text2 = this.GetPluginsFolder();
                string[] files = Directory.GetFiles(Path.Combine(directoryInfo2.FullName, ResourceStrings.StringTable.Get(104154)));
                // A single matching file is enough to send the whole package into the subfolder;
                // the break keeps the subfolder name from being joined more than once.
                foreach (string text3 in files)
                {
                    if (text3.ToLower().EndsWith(ResourceStrings.StringTable.Get(95372)) || text3.ToLower().EndsWith(ResourceStrings.StringTable.Get(95418)))
                    {
                        text2 = Path.Combine(text2, ResourceStrings.StringTable.Get(95152));
                        break;
                    }
                }
                this.CopyDirectory(Path.Combine(directoryInfo2.FullName, ResourceStrings.StringTable.Get(104154)), text2);
                Directory.Delete(path, true);
            }
            catch (Exception ex)
            {
                Diagnostics3.LogWriter.Write(ResourceStrings.StringTable.Get(104180) + packagePath + ResourceStrings.StringTable.Get(3240) + ex);
                throw;
            }
        }

        /// <summary>
        /// Adds one trailing separator to the resolved folder before the prefix test so that a
        /// sibling such as C:\t\xy does not match the folder C:\t\x. For example, an entry ..\a.dll
        /// under C:\t\x resolves to C:\t\a.dll, which does not start with C:\t\x\, so it is
        /// rejected. The comparison ignores case.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Compares lengths first and then each byte in order, stopping at the first difference;
        /// two empty arrays count as equal.
        /// </summary>
        private bool BytesEqual(byte[] first, byte[] second)
        {
            if (first.Length != second.Length)
            {
                return false;
            }
            for (int num = 0; num < first.Length; num++)
            {
                if (first[num] != second[num])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// When called off the UI thread, the handler queues itself on the notice panel's thread
        /// with the same four arguments and returns at once. On the UI thread it builds the message
        /// text, shows it, and finally re-enables the button and both text boxes whatever the user
        /// chose.
        /// </summary>
        private void OnLoginAttempt(Credentials3 credentials, Button loginButton, TextBox userNameBox, TextBox passwordBox)
        {
            if (this.noticePanel.InvokeRequired)
            {
                this.noticePanel.BeginInvoke(new BG8XbMmpPw0d5K2yGP0.LoginAttemptHandler(this.OnLoginAttempt), new object[] { credentials, loginButton, userNameBox, passwordBox });
                return;
            }
            string text = credentials.B5yyoBVTKt();
            MessageBoxButtons buttons = MessageBoxButtons.OKCancel;
            // The text and buttons depend on InputState readiness together with credentials.Apply,
            // and on whether MS9y398Of9 returns null. Only the case where the state isn't ready or
            // Apply is false, and MS9y398Of9 is null, drops to a single OK button, which leaves
            // nothing to act on.
            if (HostBridge.InputState.IsReady() && credentials.Apply)
            {
                if (credentials.MS9y398Of9() == null)
                {
                    text += ResourceStrings.StringTable.Get(104458);
                }
                else
                {
                    text += ResourceStrings.StringTable.Get(104284);
                }
            }
            else if (credentials.MS9y398Of9() == null)
            {
                buttons = MessageBoxButtons.OK;
            }
            else
            {
                text += ResourceStrings.StringTable.Get(104558);
            }
            DialogResult dialogResult = MessageBox.Show(text, ResourceStrings.StringTable.Get(104656), buttons, credentials.mury7uKs2F(), MessageBoxDefaultButton.Button1);
            // Choosing OK may refresh the main window and, when MS9y398Of9 returns a value, passes
            // that value to Process.Start.
            if (dialogResult == DialogResult.OK)
            {
                if (HostBridge.InputState.IsReady() && credentials.Apply)
                {
                    HostBridge.InputState.RefreshMainWindow();
                }
                if (credentials.MS9y398Of9() != null)
                {
                    Process.Start(credentials.MS9y398Of9());
                }
            }
            loginButton.Enabled = true;
            userNameBox.Enabled = true;
            passwordBox.Enabled = true;
        }

        /// <summary>
        /// The argument is cast to string, so a non-string value throws InvalidCastException and
        /// null throws NullReferenceException at ToLower. The path is lower-cased and checked
        /// against four string-table suffixes; these include the package suffix and the two
        /// suffixes that InstallFile sends to the subfolder.
        /// </summary>
        internal static bool IsPluginFile(object path)
        {
            string lowered = ((string)path).ToLower();
            return lowered.EndsWith(ResourceStrings.StringTable.Get(102232))
                || lowered.EndsWith(ResourceStrings.StringTable.Get(95418))
                || lowered.EndsWith(ResourceStrings.StringTable.Get(95372))
                || lowered.EndsWith(ResourceStrings.StringTable.Get(102250));
        }
    }
}
