/*
 * A settings panel that edits a list of watched folders (each with an optional stored credential),
 * an extensions string, an on/off option, an optional language and a default-location entry. The
 * constructor builds the controls, loads every value from SettingsStore and only then attaches
 * change handlers, so loading never marks the panel dirty. Each later edit goes through
 * OnSettingsChanged, which sets isDirty and raises SettingsChanged. SaveSettings writes everything
 * back only when isDirty is set. A FileSystemWatcher on a status file under the common application
 * data folder calls UpdateProgress on the UI thread, which shows a done/total pair in
 * progressGauge.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Diagnostics3;
using FolderPicking;
using NetworkShareAccess;
using PasswordPromptApp;
using ResourceStrings;
using HtkJSeBvm6As3dyZ716;
using SecureStorage;

namespace FileWatchUi {
    public class FileWatchPanel : UserControl {
        /// <summary>
        /// Maps a folder path to its encrypted credential string. Only paths with a non-empty
        /// credential get an entry, and SaveSettings stores an empty credential for paths without
        /// one.
        /// </summary>
        private NameValueCollection credentials;
        private FileSystemWatcher progressWatcher;
        private List<Control> dependentControls;
        /// <summary>
        /// Every key is passed to ShareConnector.DisconnectShare in Dispose; the values are not
        /// read here.
        /// </summary>
        private Hashtable connectedShares;
        /// <summary>
        /// Set by OnSettingsChanged and cleared at the start of SaveSettings; while false,
        /// SaveSettings writes nothing.
        /// </summary>
        private bool isDirty;

        /// <summary>
        /// Raised with the sender of the original control event, not necessarily this panel.
        /// </summary>
        internal event EventHandler SettingsChanged;

        /// <summary>Shows the stored folders, extensions and options, and follows the server's scan.</summary>
        public FileWatchPanel() {
            // Both collections are created before LoadSettings runs, because LoadSettings fills
            // credentials.
            credentials = new NameValueCollection();
            connectedShares = new Hashtable();
            InitializeComponent();
            // Built after InitializeComponent, since the controls are null before it runs; the
            // master checkbox toggles the Enabled state of exactly these five controls.
            dependentControls = new List<Control> { foldersGroupBox, extensionsGroupBox, optionsGroupBox, languageGroupBox, progressGauge };
            LoadSettings();
            // The handlers are attached after LoadSettings, so the values it assigns do not set
            // isDirty or raise SettingsChanged.
            progressGauge.EnabledChanged += OnGaugeEnabledChanged;
            defaultLocationCheckBox.CheckedChanged += OnDefaultLocationCheckedChanged;
            extensionsTextBox.TextChanged += OnSettingsChanged;
            optionCheckBox.CheckedChanged += OnSettingsChanged;
            languageCheckBox.CheckedChanged += OnSettingsChanged;
            languageComboBox.SelectedIndexChanged += OnSettingsChanged;

            // The watcher is created only if this folder exists; otherwise the gauge is read once,
            // by the call below, and never refreshed.
            String statusFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), StringTable.Get(14514), StringTable.Get(1696));
            if (Directory.Exists(statusFolder)) {
                // The filter is the same file name that UpdateProgress combines into its path.
                progressWatcher = new FileSystemWatcher(statusFolder, StringTable.Get(264576));
                progressWatcher.Changed += OnProgressFileChanged;
                progressWatcher.EnableRaisingEvents = true;
            }
            // Reads the status once so the gauge is correct before any change event arrives.
            UpdateProgress();
        }

        /// <summary>The load half of SaveSettings: reads back what it writes.</summary>
        private void LoadSettings() {
            // Every value name under this key is a folder path, and its data is the ASCII bytes of
            // an encrypted credential. A credential that decrypts to empty is not put in
            // credentials, yet the folder is still listed.
            foreach (String path in SettingsStore.GetValues(StringTable.Get(246230)).Keys) {
                String credential = CipherUtil.DecryptWithDefaultKey(Encoding.ASCII.GetString(
                    SettingsStore.GetValue<Byte[]>(StringTable.Get(246230), path, null)));
                if (credential.Length > 0) {
                    credentials[path] = credential;
                }
                // Image index 0 marks a stored folder; such items keep a null Tag, which is how
                // later code tells them apart from the default-location entry.
                folderListView.Items.Add(path, 0);
            }

            extensionsTextBox.Text = SettingsStore.GetValue<String>(StringTable.Get(12332), StringTable.Get(264476), String.Empty);
            // The option is stored as an Int32, where 1 means checked and any other value means
            // unchecked.
            optionCheckBox.Checked = SettingsStore.GetValue<Int32>(StringTable.Get(12332), StringTable.Get(88434), 0) == 1;
            defaultLocationCheckBox.Checked = PreferenceManager.IsDefaultLocationEnabled();
            // Adds the tagged default-location item when the preference is on.
            UpdateDefaultLocationEntry();
            languageComboBox.Items.AddRange(new List<String>(GetLanguageNames()).ToArray());
            // The stored value is a three-letter ISO name. FindCulture returns CurrentCulture when
            // it is null or unmatched, and its display name selects the matching combo item.
            languageComboBox.Text = FindCulture(SettingsStore.GetValue<String>(StringTable.Get(12332), StringTable.Get(91354), null)).DisplayName;
            languageCheckBox.Checked = SettingsStore.GetValue<Int32>(StringTable.Get(12332), StringTable.Get(91380), 0) == 1;
            // Set directly because the CheckedChanged handler may not run if Checked keeps its
            // value.
            languageComboBox.Enabled = languageCheckBox.Checked;
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.LinkLabel helpLinkLabel;
        private System.Windows.Forms.CheckBox masterCheckBox;
        private System.Windows.Forms.Button removeButton;
        private System.Windows.Forms.Button addButton;
        private System.Windows.Forms.ListView folderListView;
        private ProgressGauge progressGauge;
        private System.Windows.Forms.GroupBox languageGroupBox;
        private System.Windows.Forms.ComboBox languageComboBox;
        private System.Windows.Forms.Label languageLabel;
        private System.Windows.Forms.CheckBox languageCheckBox;
        private System.Windows.Forms.CheckBox defaultLocationCheckBox;
        private System.Windows.Forms.GroupBox optionsGroupBox;
        private System.Windows.Forms.Label optionsLabel;
        private System.Windows.Forms.CheckBox optionCheckBox;
        private System.Windows.Forms.GroupBox extensionsGroupBox;
        private System.Windows.Forms.Label extensionsLabel;
        private System.Windows.Forms.RichTextBox extensionsTextBox;
        private System.Windows.Forms.GroupBox foldersGroupBox;
        private System.Windows.Forms.ColumnHeader pathColumn;
        private System.Windows.Forms.PictureBox examplePictureBox;
        private System.Windows.Forms.Label hintLabel;
        private System.Windows.Forms.ImageList folderImageList;
        /// <summary>
        /// Disconnect failures are logged and do not stop the loop. The watcher stops raising
        /// events before it is unhooked and disposed, so no callback reaches a disposed panel.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                foreach (string share in connectedShares.Keys) {
                    try {
                        ShareConnector.DisconnectShare(share);
                    }
                    catch (Exception ex) {
                        Log(StringTable.Get(264592) + share +
                            StringTable.Get(7474) + ex);
                    }
                }

                if (progressWatcher != null) {
                    progressWatcher.EnableRaisingEvents = false;
                    progressWatcher.Changed -= OnProgressFileChanged;
                    progressWatcher.Dispose();
                    progressWatcher = null;
                }

                if (components != null) {
                    components.Dispose();
                    components = null;
                }
            }

            base.Dispose(disposing);
        }

        internal Boolean IsMasterChecked() {
            return masterCheckBox.Checked;
        }

        /// <summary>
        /// The value is assigned before the handler is attached, so this call neither runs
        /// OnMasterCheckedChanged nor sets isDirty.
        /// </summary>
        internal void SetMasterChecked(Boolean value) {
            masterCheckBox.Checked = value;
            foreach (Control control in dependentControls) {
                control.Enabled = value;
            }

            masterCheckBox.CheckedChanged += OnMasterCheckedChanged;
        }

        /// <summary>
        /// A user toggle of the master checkbox enables or disables every dependent control and
        /// counts as a settings change.
        /// </summary>
        private void OnMasterCheckedChanged(Object sender, EventArgs e) {
            Boolean isChecked = masterCheckBox.Checked;
            foreach (Control control in dependentControls) {
                control.Enabled = isChecked;
            }

            OnSettingsChanged(this, new EventArgs());
        }

        /// <summary>
        /// The gauge shows a green bar on gray when enabled and dark gray throughout when disabled.
        /// </summary>
        private void OnGaugeEnabledChanged(Object sender, EventArgs e) {
            Boolean isEnabled = progressGauge.Enabled;
            progressGauge.SetBarColor(isEnabled ? Color.Green : Color.DarkGray);
            progressGauge.BackColor = isEnabled ? Color.Gray : Color.DarkGray;
            progressGauge.Invalidate();
        }

        /// <summary>
        /// Linear search over the neutral cultures that matches either the three-letter ISO name or
        /// the display name. This lets LoadSettings pass a stored ISO code and SaveSettings pass
        /// the combo's display text. Anything unmatched, null included, yields CurrentCulture.
        /// </summary>
        private static CultureInfo FindCulture(Object name) {
            for (int index = 0; index < CultureInfo.GetCultures(CultureTypes.NeutralCultures).Length; index++) {
                CultureInfo culture =
                    CultureInfo.GetCultures(CultureTypes.NeutralCultures)[index];
                if (culture.ThreeLetterISOLanguageName == (String)name
                    || culture.DisplayName == (String)name) {
                    return culture;
                }
            }
            return CultureInfo.CurrentCulture;
        }

        /// <summary>
        /// Collects the display names of the neutral cultures, skipping LCID 127 (the invariant
        /// culture) and repeated display names, then sorts them.
        /// </summary>
        private static IEnumerable<String> GetLanguageNames() {
            List<String> names = new List<String>();
            CultureInfo[] cultures = CultureInfo.GetCultures(CultureTypes.NeutralCultures);
            foreach (CultureInfo culture in cultures) {
                if (culture.LCID != 127 && !names.Contains(culture.DisplayName)) {
                    names.Add(culture.DisplayName);
                }
            }

            names.Sort();
            return names;
        }

        /// <summary>
        /// When the text contains either of two table strings, it is split on commas and
        /// semicolons; otherwise it is a single part. Each non-empty part is trimmed, lowercased,
        /// stripped of two table strings and followed by a separator. The final step drops exactly
        /// one trailing character, so parts "A", "", "B" give "a", separator, "b".
        /// </summary>
        private String NormalizeExtensions(String text) {
            String[] parts;
            if (text.IndexOf(StringTable.Get(20264)) != -1 || text.IndexOf(StringTable.Get(48960)) != -1) {
                parts = text.Split(new[] { ',', ';' });
            }
            else {
                parts = new String[1];
                parts[0] = text;
            }

            String result = String.Empty;
            for (Int32 index = 0; index < parts.Length; index++) {
                String part = parts[index];
                if (String.IsNullOrEmpty(part)) {
                    continue;
                }

                String cleaned = part.Trim().ToLower().Replace(StringTable.Get(32976), String.Empty)
                    .Replace(StringTable.Get(12948), String.Empty);
                result = result + cleaned + StringTable.Get(20264);
            }

            if (result.EndsWith(StringTable.Get(20264))) {
                result = result.Substring(0, result.Length - 1);
            }

            return result;
        }

        /// <summary>
        /// The one place isDirty is set; every edit handler routes through here.
        /// </summary>
        private void OnSettingsChanged(Object sender, EventArgs e) {
            isDirty = true;
            if (SettingsChanged != null) {
                SettingsChanged(sender, e);
            }
        }

        /// <summary>
        /// The list is updated before SettingsChanged is raised, so listeners see the new entry
        /// state.
        /// </summary>
        private void OnDefaultLocationCheckedChanged(Object sender, EventArgs e) {
            UpdateDefaultLocationEntry();
            OnSettingsChanged(sender, e);
        }

        /// <summary>
        /// When checked, this adds an item with image 2 whose Tag holds a table string. When
        /// unchecked, it removes items with a non-null Tag, which are never user folders.
        /// </summary>
        private void UpdateDefaultLocationEntry() {
            if (defaultLocationCheckBox.Checked) {
                ListViewItem entry = new ListViewItem(StringTable.Get(264674), 2);
                entry.Tag = StringTable.Get(264674);
                folderListView.Items.Add(entry);
            }
            else {
                foreach (ListViewItem item in folderListView.Items) {
                    if (item.Tag == null) {
                        continue;
                    }

                    folderListView.Items.Remove(item);
                }
            }

            folderListView.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
        }

        /// <summary>
        /// Watcher events arrive off the UI thread, so BeginInvoke queues UpdateProgress onto it
        /// without blocking the watcher. Before the window handle exists, BeginInvoke cannot be
        /// used, so those events are skipped.
        /// </summary>
        private void OnProgressFileChanged(Object sender, FileSystemEventArgs e) {
            if (e.ChangeType == WatcherChangeTypes.Changed && this.IsHandleCreated) {
                this.BeginInvoke(new MethodInvoker(UpdateProgress));
            }
        }

        /// <summary>
        /// Opens the status file with FileShare.ReadWrite so the writer may keep it open. The
        /// content is "done;total" in ASCII. For "3;8" the bar is set to 3*100/8 = 37 and the text
        /// uses the in-progress branch. A missing field or non-number throws and is only logged.
        /// </summary>
        private void UpdateProgress() {
            try {
                string commonData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                String path = Path.Combine(commonData, StringTable.Get(14514) + Path.DirectorySeparatorChar +
                                            StringTable.Get(1696) + Path.DirectorySeparatorChar +
                                            StringTable.Get(264576));
                if (File.Exists(path)) {
                    Byte[] data;
                    using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
                        data = new Byte[stream.Length];
                        stream.Read(data, 0, data.Length);
                    }

                    String content = new ASCIIEncoding().GetString(data);
                    if (String.IsNullOrEmpty(content)) {
                        // An empty file leaves the gauge as it was.
                        return;
                    }

                    String[] values = content.Split(';');
                    Int32 done = Int32.Parse(values[0]);
                    Int32 total = Int32.Parse(values[1]);
                    // A zero total sets the bar to 0 and skips the division below.
                    if (total == 0) {
                        progressGauge.SetValue(0);
                    }

                    if (total != 0) {
                        progressGauge.SetValue(done * 100 / total);
                    }

                    // "0;0" is caught first, so the done == total branch only shows a non-zero
                    // total.
                    if (done == 0 && total == 0) {
                        progressGauge.SetText(StringTable.Get(264714));
                    } else if (done != total) {
                        progressGauge.SetText(StringTable.Get(264748) +
                                                total.ToString(StringTable.Get(264770)) +
                                                StringTable.Get(264784));
                    } else if (done == total) {
                        progressGauge.SetText(total.ToString(StringTable.Get(264770)) +
                                                StringTable.Get(264800));
                    }
                }
            }
            catch (Exception ex) {
                Log(StringTable.Get(264830) + ex.ToString());
            }
        }

        /// <summary>
        /// The dirty flag is cleared before the master-enabled test, so a call while the master
        /// checkbox is disabled drops pending changes without writing them.
        /// </summary>
        internal void SaveSettings() {
            if (!isDirty) {
                return;
            }

            isDirty = false;
            if (!masterCheckBox.Enabled) {
                return;
            }

            try {
                // All stored folder values are deleted first and then rewritten, so folders
                // removed from the list disappear from the store. The tagged default-location item
                // is skipped here; its state goes through PreferenceManager instead.
                foreach (String name in SettingsStore
                         .GetValues(StringTable.Get(246230)).Keys) {
                    SettingsStore.DeleteValue(StringTable.Get(246230), name);
                }

                foreach (ListViewItem item in folderListView.Items) {
                    if (item.Tag != null) {
                        continue;
                    }

                    // A folder without a credential is stored as the encryption of an empty
                    // string, which LoadSettings decrypts and skips.
                    String credential = credentials[item.Text];
                    if (credential == null) {
                        credential = String.Empty;
                    }

                    SettingsStore.SetValue<Byte[]>(
                        StringTable.Get(246230), item.Text,
                        Encoding.ASCII.GetBytes(
                            CipherUtil.EncryptWithDefaultKey(credential)));
                }
            }
            catch (Exception) {
                // A failure here only shows a message; the second block still saves the other
                // settings.
                MessageBox.Show(StringTable.Get(264920),
                    StringTable.Get(265048), MessageBoxButtons.OK,
                    MessageBoxIcon.Hand);
            }

            try {
                // Failures from here on are logged but not shown to the user.
                String extensions = NormalizeExtensions(extensionsTextBox.Text);
                SettingsStore.SetValue<String>(StringTable.Get(12332),
                    StringTable.Get(264476), extensions);
                Log(StringTable.Get(265092) + extensions);
                SettingsStore.SetValue<Int32>(StringTable.Get(12332),
                    StringTable.Get(88434), optionCheckBox.Checked ? 1 : 0);
                PreferenceManager.SetDefaultLocationEnabled(defaultLocationCheckBox.Checked);
                SettingsStore.SetValue<Int32>(StringTable.Get(12332),
                    StringTable.Get(91380), languageCheckBox.Checked ? 1 : 0);
                // The combo's display name is mapped back to a culture, and its three-letter ISO
                // name is what LoadSettings later reads.
                SettingsStore.SetValue<String>(StringTable.Get(12332),
                    StringTable.Get(91354), FindCulture(languageComboBox.Text).ThreeLetterISOLanguageName);
            }
            catch (Exception ex) {
                Log(StringTable.Get(265146) + ex.Message);
            }
        }

        /// <summary>
        /// Picks a folder and normalizes it when ComHelper is available. CanAddFolder then checks
        /// it against the list and may drop nested entries. The user confirms if it is the system
        /// drive root. Paths with a table-string prefix prompt for a credential. The folder is
        /// finally listed with image 0 and marked as a change.
        /// </summary>
        private void OnAddFolderClick(Object sender, EventArgs e) {
            FolderPicker picker = new FolderPicker();
            picker.Description = StringTable.Get(265218);
            if (picker.ShowFolderBrowser() != DialogResult.OK) {
                return;
            }

            String path = picker.GetSelectedPath();
            if (ComHelper.IsAvailable()) {
                path = PathNormalizer.Normalize(path);
            }

            if (!CanAddFolder(path)) {
                return;
            }

            // Compares the full path with the root of the system directory, ignoring case.
            if (ComHelper.IsAvailable() &&
                Path.GetFullPath(path).Equals(
                    Path.GetPathRoot(Environment.SystemDirectory),
                    StringComparison.InvariantCultureIgnoreCase
                )) {
                DialogResult answer = MessageBox.Show(
                    StringTable.Get(265288) + path + StringTable.Get(52694),
                    StringTable.Get(265762), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (answer == DialogResult.No) {
                    return;
                }
            }

            // The user name and password, joined by a table string, are protected through
            // CipherUtil and kept under the path. Cancelling the prompt disposes it and adds
            // nothing.
            if (path.StartsWith(StringTable.Get(27044))) {
                PasswordPromptForm prompt = new PasswordPromptForm();
                if (prompt.ShowDialog(this) != DialogResult.OK) {
                    prompt.Dispose();
                    return;
                }

                String credential = CipherUtil
                    .ProtectWithMachineEntropy(prompt.GetUserName() + StringTable.Get(265792) +
                                prompt.Password);
                credentials[path] = credential;
            }

            ListViewItem item = folderListView.Items.Add(path, 0);
            item.Selected = true;
            folderListView.Focus();
            OnSettingsChanged(this, new EventArgs());
            Log(StringTable.Get(265798) + path);
            folderListView.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
        }

        /// <summary>
        /// Checks the full path against each user folder, skipping tagged items. An exact match is
        /// refused, and a new path inside an existing folder is refused. An existing folder inside
        /// the new path is replaced only if the user answers Yes; the default button is No.
        /// </summary>
        private Boolean CanAddFolder(String path) {
            path = Path.GetFullPath(path);
            List<ListViewItem> replaced = new List<ListViewItem>();
            foreach (ListViewItem item in folderListView.Items) {
                if (item.Tag != null) {
                    continue;
                }

                String existing = Path.GetFullPath(item.Text);
                if (existing.Equals(path)) {
                    MessageBox.Show(StringTable.Get(265830),
                        StringTable.Get(265762), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return false;
                }

                if (IsSubfolderOf(existing, path)) {
                    DialogResult answer = MessageBox.Show(
                        StringTable.Get(265938) + existing + StringTable.Get(266092),
                        StringTable.Get(265762), MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk,
                        MessageBoxDefaultButton.Button2);
                    if (answer != DialogResult.Yes) {
                        return false;
                    }

                    replaced.Add(item);
                    continue;
                }

                if (IsSubfolderOf(path, existing)) {
                    MessageBox.Show(StringTable.Get(266220) + existing,
                        StringTable.Get(265762), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return false;
                }
            }

            // Removal waits until after the loop, so the collection is not changed during
            // enumeration and nothing is removed if a later folder causes a refusal.
            foreach (ListViewItem item in replaced) {
                folderListView.Items.Remove(item);
            }

            return true;
        }

        /// <summary>
        /// Walks up the parents of path and compares each full name with ancestor by exact,
        /// case-sensitive equality. For path C:\a\b and ancestor C:\a, the first parent matches and
        /// the result is true. The path itself never counts as its own subfolder.
        /// </summary>
        private Boolean IsSubfolderOf(String path, String ancestor) {
            DirectoryInfo directory = new DirectoryInfo(path);
            while (directory.Parent != null) {
                if (ancestor == Path.GetFullPath(directory.Parent.FullName)) {
                    return true;
                }

                directory = new DirectoryInfo(directory.Parent.FullName);
            }

            return false;
        }

        /// <summary>
        /// Assumes exactly one selected item, which the remove button's Enabled rule ensures. For
        /// the default-location item, the checkbox is cleared with its handler detached, so
        /// UpdateDefaultLocationEntry does not also run; RemoveAt below removes the item.
        /// </summary>
        private void OnRemoveFolderClick(Object sender, EventArgs e) {
            Int32 index = folderListView.SelectedIndices[0];
            if ((String)folderListView.Items[index].Tag == StringTable.Get(264674)) {
                defaultLocationCheckBox.CheckedChanged -= OnDefaultLocationCheckedChanged;
                defaultLocationCheckBox.Checked = false;
                defaultLocationCheckBox.CheckedChanged += OnDefaultLocationCheckedChanged;
            }

            try {
                // A disconnect is attempted for every removed item, and any error is ignored.
                ShareConnector.DisconnectShare(folderListView.Items[index].Text);
            }
            catch {
            }

            folderListView.Items.RemoveAt(index);
            if (folderListView.Items.Count > 0) {
                // Selection moves to the previous item, or stays on the first when the first was
                // removed.
                folderListView.Items[index == 0 ? 0 : index - 1].Selected = true;
            }

            folderListView.Focus();
            folderListView.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
            OnSettingsChanged(this, new EventArgs());
        }

        /// <summary>
        /// Keeps OnRemoveFolderClick from running without a selection.
        /// </summary>
        private void OnFolderSelectionChanged(Object sender, EventArgs e) {
            removeButton.Enabled = folderListView.SelectedIndices.Count == 1;
        }

        /// <summary>
        /// On activation, an image-0 item is opened through the shell, with failures ignored. An
        /// image-1 item is removed after confirmation, and any answer other than No removes it.
        /// Image-2 items do nothing.
        /// </summary>
        private void OnFolderItemActivate(Object sender, EventArgs e) {
            if (folderListView.SelectedItems.Count != 1) {
                return;
            }

            ListViewItem item = folderListView.SelectedItems[0];
            if (item.ImageIndex == 0) {
                try {
                    Process.Start(item.Text);
                }
                catch {
                }
            }
            else if (item.ImageIndex == 1) {
                DialogResult answer =
                    MessageBox.Show(item.Text + StringTable.Get(266380),
                        StringTable.Get(265762),
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question);
                if (answer != DialogResult.No) {
                    OnRemoveFolderClick(sender, e);
                }
            }
        }

        /// <summary>
        /// Opens a table string through the shell; a failure is logged rather than shown.
        /// </summary>
        private void OnHelpLinkClicked(Object sender, LinkLabelLinkClickedEventArgs e) {
            try {
                Process.Start(StringTable.Get(266488));
            }
            catch (Exception ex) {
                Log(StringTable.Get(266590) + ex);
            }
        }

        /// <summary>
        /// Attached in InitializeComponent, so it also runs when LoadSettings assigns the checkbox,
        /// but it does not mark the panel dirty.
        /// </summary>
        private void OnLanguageCheckedChanged(Object sender, EventArgs e) {
            languageComboBox.Enabled = languageCheckBox.Checked;
        }

        /// <summary>
        /// Every log line from this panel starts with the same table-string prefix.
        /// </summary>
        private void Log(String message) {
            LogWriter.Write(StringTable.Get(266702) + message);
        }

        /// <summary>
        /// Creates and lays out all child controls and wires only the help link, the buttons, the
        /// list and the language checkbox. The remaining change handlers are wired in the
        /// constructor after LoadSettings.
        /// </summary>
        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FileWatchPanel));
            helpLinkLabel = new LinkLabel();
            masterCheckBox = new CheckBox();
            removeButton = new Button();
            addButton = new Button();
            folderListView = new ListView();
            pathColumn = new ColumnHeader();
            folderImageList = new ImageList(components);
            languageGroupBox = new GroupBox();
            languageComboBox = new System.Windows.Forms.ComboBox();
            languageLabel = new Label();
            languageCheckBox = new CheckBox();
            defaultLocationCheckBox = new CheckBox();
            optionsGroupBox = new GroupBox();
            optionsLabel = new Label();
            optionCheckBox = new CheckBox();
            extensionsGroupBox = new GroupBox();
            examplePictureBox = new PictureBox();
            hintLabel = new Label();
            extensionsTextBox = new RichTextBox();
            extensionsLabel = new Label();
            foldersGroupBox = new GroupBox();
            progressGauge = new ProgressGauge();
            languageGroupBox.SuspendLayout();
            optionsGroupBox.SuspendLayout();
            extensionsGroupBox.SuspendLayout();
            ((ISupportInitialize)examplePictureBox).BeginInit();
            foldersGroupBox.SuspendLayout();
            this.SuspendLayout();
            helpLinkLabel.AutoSize = true;
            helpLinkLabel.BackColor = System.Drawing.Color.Transparent;
            helpLinkLabel.Font = new System.Drawing.Font(StringTable.Get(53328), 6.75F,
                System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
            helpLinkLabel.Location = new System.Drawing.Point(313, 121);
            helpLinkLabel.Name = StringTable.Get(266754);
            helpLinkLabel.Size = new System.Drawing.Size(92, 11);
            helpLinkLabel.TabIndex = 53;
            helpLinkLabel.TabStop = true;
            helpLinkLabel.Text = StringTable.Get(266796);
            helpLinkLabel.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            helpLinkLabel.LinkClicked +=
                OnHelpLinkClicked;
            masterCheckBox.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            masterCheckBox.AutoSize = true;
            masterCheckBox.Font = new System.Drawing.Font(StringTable.Get(53328), 8.25F,
                System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
            masterCheckBox.Location = new System.Drawing.Point(439, 7);
            masterCheckBox.Name = StringTable.Get(266838);
            masterCheckBox.Size = new System.Drawing.Size(103, 17);
            masterCheckBox.TabIndex = 51;
            masterCheckBox.Text = StringTable.Get(266880);
            removeButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            removeButton.Enabled = false;
            removeButton.Font = new System.Drawing.Font(StringTable.Get(53328), 8.25F,
                System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
            removeButton.Location = new System.Drawing.Point(74, 115);
            removeButton.Name = StringTable.Get(266912);
            removeButton.Size = new System.Drawing.Size(55, 22);
            removeButton.TabIndex = 49;
            removeButton.Text = StringTable.Get(198844);
            removeButton.Click += OnRemoveFolderClick;
            addButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            addButton.Font = new System.Drawing.Font(StringTable.Get(53328), 8.25F,
                System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
            addButton.Location = new System.Drawing.Point(13, 115);
            addButton.Margin = new System.Windows.Forms.Padding(8, 3, 3, 3);
            addButton.Name = StringTable.Get(266952);
            addButton.Size = new System.Drawing.Size(55, 22);
            addButton.TabIndex = 48;
            addButton.Text = StringTable.Get(266986);
            addButton.Click += OnAddFolderClick;
            folderListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { pathColumn });
            folderListView.Font = new System.Drawing.Font(StringTable.Get(53328), 6.75F,
                System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
            folderListView.FullRowSelect = true;
            folderListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            folderListView.HideSelection = false;
            folderListView.Location = new System.Drawing.Point(14, 20);
            folderListView.MultiSelect = false;
            folderListView.Name = StringTable.Get(267002);
            folderListView.Size = new System.Drawing.Size(527, 89);
            folderListView.SmallImageList = folderImageList;
            folderListView.TabIndex = 47;
            folderListView.UseCompatibleStateImageBehavior = false;
            folderListView.View = System.Windows.Forms.View.Details;
            folderListView.ItemActivate += OnFolderItemActivate;
            folderListView.SelectedIndexChanged += OnFolderSelectionChanged;
            pathColumn.Text = StringTable.Get(265048);
            pathColumn.Width = 211;
            folderImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject(StringTable.Get(267044))));
            folderImageList.TransparentColor = System.Drawing.Color.Transparent;
            folderImageList.Images.SetKeyName(0, StringTable.Get(267112));
            folderImageList.Images.SetKeyName(1, StringTable.Get(267136));
            folderImageList.Images.SetKeyName(2, StringTable.Get(267174));
            languageGroupBox.Controls.Add(languageComboBox);
            languageGroupBox.Controls.Add(languageLabel);
            languageGroupBox.Controls.Add(languageCheckBox);
            languageGroupBox.Location = new System.Drawing.Point(7, 159);
            languageGroupBox.Name = StringTable.Get(267198);
            languageGroupBox.Size = new System.Drawing.Size(274, 70);
            languageGroupBox.TabIndex = 2;
            languageGroupBox.TabStop = false;
            languageGroupBox.Text = StringTable.Get(267234);
            languageComboBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            languageComboBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            languageComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            languageComboBox.FormattingEnabled = true;
            languageComboBox.Location = new System.Drawing.Point(127, 41);
            languageComboBox.Name = StringTable.Get(267256);
            languageComboBox.Size = new System.Drawing.Size(134, 21);
            languageComboBox.TabIndex = 55;
            languageLabel.BackColor = System.Drawing.Color.Transparent;
            languageLabel.Font = new System.Drawing.Font(StringTable.Get(53328), 6.75F,
                System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
            languageLabel.Location = new System.Drawing.Point(11, 21);
            languageLabel.Margin = new System.Windows.Forms.Padding(8, 0, 8, 0);
            languageLabel.Name = StringTable.Get(267310);
            languageLabel.Size = new System.Drawing.Size(250, 13);
            languageLabel.TabIndex = 53;
            languageLabel.Text = StringTable.Get(267326);
            languageCheckBox.Location = new System.Drawing.Point(14, 44);
            languageCheckBox.Name = StringTable.Get(267434);
            languageCheckBox.Size = new System.Drawing.Size(108, 17);
            languageCheckBox.TabIndex = 2;
            languageCheckBox.Text = StringTable.Get(267470);
            languageCheckBox.UseVisualStyleBackColor = true;
            languageCheckBox.CheckedChanged += OnLanguageCheckedChanged;
            defaultLocationCheckBox.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            defaultLocationCheckBox.AutoSize = true;
            defaultLocationCheckBox.Location = new System.Drawing.Point(140, 119);
            defaultLocationCheckBox.Name = StringTable.Get(267508);
            defaultLocationCheckBox.Size = new System.Drawing.Size(136, 17);
            defaultLocationCheckBox.TabIndex = 2;
            defaultLocationCheckBox.Text = StringTable.Get(267554);
            defaultLocationCheckBox.UseVisualStyleBackColor = true;
            optionsGroupBox.Controls.Add(optionsLabel);
            optionsGroupBox.Controls.Add(optionCheckBox);
            optionsGroupBox.Location = new System.Drawing.Point(7, 235);
            optionsGroupBox.Name = StringTable.Get(267606);
            optionsGroupBox.Size = new System.Drawing.Size(274, 70);
            optionsGroupBox.TabIndex = 3;
            optionsGroupBox.TabStop = false;
            optionsGroupBox.Text = StringTable.Get(267654);
            optionsLabel.BackColor = System.Drawing.Color.Transparent;
            optionsLabel.Font = new System.Drawing.Font(StringTable.Get(53328), 6.75F,
                System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
            optionsLabel.Location = new System.Drawing.Point(11, 21);
            optionsLabel.Margin = new System.Windows.Forms.Padding(8, 0, 8, 0);
            optionsLabel.Name = StringTable.Get(105330);
            optionsLabel.Size = new System.Drawing.Size(258, 19);
            optionsLabel.TabIndex = 52;
            optionsLabel.Text = StringTable.Get(267688);
            optionCheckBox.AutoSize = true;
            optionCheckBox.Checked = true;
            optionCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            optionCheckBox.Location = new System.Drawing.Point(14, 43);
            optionCheckBox.Name = StringTable.Get(267812);
            optionCheckBox.Size = new System.Drawing.Size(180, 17);
            optionCheckBox.TabIndex = 1;
            optionCheckBox.Text = StringTable.Get(267860);
            optionCheckBox.UseVisualStyleBackColor = true;
            extensionsGroupBox.Controls.Add(examplePictureBox);
            extensionsGroupBox.Controls.Add(hintLabel);
            extensionsGroupBox.Controls.Add(extensionsTextBox);
            extensionsGroupBox.Controls.Add(extensionsLabel);
            extensionsGroupBox.Location = new System.Drawing.Point(287, 159);
            extensionsGroupBox.Name = StringTable.Get(267928);
            extensionsGroupBox.Size = new System.Drawing.Size(274, 146);
            extensionsGroupBox.TabIndex = 4;
            extensionsGroupBox.TabStop = false;
            extensionsGroupBox.Text = StringTable.Get(267970);
            examplePictureBox.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            examplePictureBox.Image = ((System.Drawing.Image)(resources.GetObject(StringTable.Get(268020))));
            examplePictureBox.Location = new System.Drawing.Point(177, 86);
            examplePictureBox.Name = StringTable.Get(268078);
            examplePictureBox.Size = new System.Drawing.Size(84, 47);
            examplePictureBox.TabIndex = 62;
            examplePictureBox.TabStop = false;
            hintLabel.AutoSize = true;
            hintLabel.Font = new System.Drawing.Font(StringTable.Get(53328), 6.75F,
                System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
            hintLabel.ForeColor = System.Drawing.Color.DimGray;
            hintLabel.Location = new System.Drawing.Point(11, 65);
            hintLabel.Name = StringTable.Get(268124);
            hintLabel.Size = new System.Drawing.Size(184, 11);
            hintLabel.TabIndex = 52;
            hintLabel.Text = StringTable.Get(268140);
            extensionsTextBox.Location = new System.Drawing.Point(13, 86);
            extensionsTextBox.Name = StringTable.Get(268220);
            extensionsTextBox.Size = new System.Drawing.Size(158, 50);
            extensionsTextBox.TabIndex = 0;
            extensionsTextBox.Text = StringTable.Get(23640);
            extensionsLabel.BackColor = System.Drawing.Color.Transparent;
            extensionsLabel.Font = new System.Drawing.Font(StringTable.Get(53328), 6.75F,
                System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
            extensionsLabel.Location = new System.Drawing.Point(11, 21);
            extensionsLabel.Margin = new System.Windows.Forms.Padding(8, 0, 8, 0);
            extensionsLabel.Name = StringTable.Get(268246);
            extensionsLabel.Size = new System.Drawing.Size(250, 40);
            extensionsLabel.TabIndex = 51;
            extensionsLabel.Text = StringTable.Get(268262);
            foldersGroupBox.Controls.Add(helpLinkLabel);
            foldersGroupBox.Controls.Add(defaultLocationCheckBox);
            foldersGroupBox.Controls.Add(folderListView);
            foldersGroupBox.Controls.Add(removeButton);
            foldersGroupBox.Controls.Add(addButton);
            foldersGroupBox.Controls.Add(progressGauge);
            foldersGroupBox.Location = new System.Drawing.Point(7, 7);
            foldersGroupBox.Name = StringTable.Get(268594);
            foldersGroupBox.Size = new System.Drawing.Size(554, 146);
            foldersGroupBox.TabIndex = 1;
            foldersGroupBox.TabStop = false;
            foldersGroupBox.Text = StringTable.Get(268626);
            progressGauge.Anchor = System.Windows.Forms.AnchorStyles.None;
            progressGauge.BackColor = System.Drawing.Color.Gray;
            progressGauge.Font = new System.Drawing.Font(StringTable.Get(53328), 6.75F,
                System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
            progressGauge.ForeColor = System.Drawing.Color.WhiteSmoke;
            progressGauge.Location = new System.Drawing.Point(412, 118);
            progressGauge.Margin = new System.Windows.Forms.Padding(3, 3, 8, 3);
            progressGauge.SetMaximum(100);
            progressGauge.SetMinimum(0);
            progressGauge.Name = StringTable.Get(268714);
            progressGauge.SetBarColor(System.Drawing.Color.Green);
            progressGauge.Size = new System.Drawing.Size(130, 18);
            progressGauge.TabIndex = 52;
            progressGauge.TabStop = false;
            progressGauge.SetValue(0);
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(masterCheckBox);
            this.Controls.Add(foldersGroupBox);
            this.Controls.Add(extensionsGroupBox);
            this.Controls.Add(languageGroupBox);
            this.Controls.Add(optionsGroupBox);
            this.Font = new System.Drawing.Font(StringTable.Get(53328), 8.25F,
                System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((Byte)(0)));
            this.Name = StringTable.Get(268764);
            this.Size = new System.Drawing.Size(568, 311);
            languageGroupBox.ResumeLayout(false);
            optionsGroupBox.ResumeLayout(false);
            optionsGroupBox.PerformLayout();
            extensionsGroupBox.ResumeLayout(false);
            extensionsGroupBox.PerformLayout();
            ((ISupportInitialize)examplePictureBox).EndInit();
            foldersGroupBox.ResumeLayout(false);
            foldersGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
