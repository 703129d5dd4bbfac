using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Common;
using Util;
using Activation;
using MediaCatalog;

namespace Activation2
{
    internal partial class ActivationForm : UserControl
    {
        internal event EventHandler StatusChanged;

        internal event ErrorHandler ErrorOccurred;

        internal event HashHandler HashComputed;

        internal delegate void ErrorHandler(string message);

        internal delegate void CallbackHandler();

        private static CallbackHandler activationCallback;

        internal delegate void HashHandler(KeyHash hash);

        private bool needsCheck = false;

        private string helpUrl;

        private ActivationManagerBase licenseChecker;

        private ActivationManagerBase licenseStore;

        private string forumUrl;

        private string websiteUrl;

        private string buyUrl;

        private string contactUrl;

        private string purchaseUrl;

        private PanelState panelState;

        private IContainer components;

        private Label versionLabel;

        private Button actionButton;

        private Label statusCaptionLabel;

        private LinkLabel contactLink;

        private Label nameCaptionLabel;

        private Label keyCaptionLabel;

        private Label expiryLabel;

        private TextBox nameTextBox;

        private Label statusLabel;

        private LinkLabel purchaseLink;

        private LinkLabel websiteLink;

        private Label creditLabel;

        private TextBox keyTextBox;

        private Label noteLabel;

        private GroupBox activationGroup;

        private PictureBox logoPictureBox;

        private Button activateButton;

        private Label titleLabel;

        private LinkLabel forumLink;

        private PictureBox firstPictureBox;

        private LinkLabel homeLink;

        private Label linksLabel;

        private PictureBox secondPictureBox;

        private GroupBox linksGroup;

        private LinkLabel helpLink;

        /// <summary>
        /// Adds a handler to the shared static callback without a lock. If another thread swapped
        /// the field between the read and the exchange, the loop retries with the newer value, so
        /// no concurrent add or remove is lost. The cast throws if the handler is not a
        /// CallbackHandler.
        /// </summary>
        internal static void AddCallback(object handler)
        {
            CallbackHandler current = activationCallback;
            CallbackHandler previous;
            do
            {
                previous = current;
                // Combining with a null list yields the handler alone, so the first add needs no
                // special case.
                CallbackHandler combined = (CallbackHandler)Delegate.Combine(previous, (Delegate)handler);
                current = Interlocked.CompareExchange(ref activationCallback, combined, previous);
            }
            while ((object)current != (object)previous);
        }

        /// <summary>
        /// The lock-free counterpart of AddCallback. Removing the last handler leaves the field
        /// null, which RunActivation checks before invoking.
        /// </summary>
        internal static void RemoveCallback(object handler)
        {
            CallbackHandler current = activationCallback;
            CallbackHandler previous;
            do
            {
                previous = current;
                CallbackHandler remaining = (CallbackHandler)Delegate.Remove(previous, (Delegate)handler);
                current = Interlocked.CompareExchange(ref activationCallback, remaining, previous);
            }
            while ((object)current != (object)previous);
        }

        internal ActivationForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// In design mode no settings are loaded and no handlers are attached.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!this.DesignMode)
            {
                // Offline is set before the stored licence is read so the key it loads is not
                // cleared afterwards by a state change.
                SetPanelState(PanelState.Offline);
                LicenseSettings settings = Dispatcher.GetSettingsStore().Load();
                if (settings.GetLicenses().Count > 0)
                {
                    LicenseEntry current = settings.GetLicenses()[0];
                    if (current is OnlineLicense)
                    {
                        SetPanelState(PanelState.Online);
                    }
                    nameTextBox.Text = current.GetUserName();
                    keyTextBox.Text = current.GetKey();
                }
                // Handlers are attached only after the stored name and key are filled in, so
                // loading them neither marks the input dirty nor re-runs the online detection.
                this.nameTextBox.TextChanged += new EventHandler(this.OnInputChanged);
                this.keyTextBox.TextChanged += new EventHandler(this.OnInputChanged);
                activateButton.Enabled = true;
                this.ShowResult(Dispatcher.GetCurrentInfo(), null);
            }
        }

        public void SetLicenseChecker(ActivationManagerBase e)
        {
            this.licenseChecker = e;
        }

        public void SetLicenseStore(ActivationManagerBase e)
        {
            this.licenseStore = e;
        }

        [Obfuscation(Exclude = false, Feature = "stringencryption")]
        private void SetPanelState(PanelState e)
        {
            switch (e)
            {
            case PanelState.Online:
                this.forumLink.Visible = false;
                this.keyTextBox.UseSystemPasswordChar = false;
                nameCaptionLabel.Text = ResourceStrings.StringTable.GetString(179036);
                keyCaptionLabel.Text = ResourceStrings.StringTable.GetString(179060);
                break;
            case PanelState.Offline:
                this.forumLink.Visible = true;
                this.keyTextBox.UseSystemPasswordChar = true;
                nameCaptionLabel.Text = ResourceStrings.StringTable.GetString(105882);
                keyCaptionLabel.Text = ResourceStrings.StringTable.GetString(106224);
                break;
            default:
                break;
            }
            if (this.panelState != e)
            {
                this.keyTextBox.Text = string.Empty;
            }
            this.panelState = e;
        }

        internal void SetLogo(Image image)
        {
            logoPictureBox.Image = image;
        }

        internal void SetLinksVisible(bool e)
        {
            linksGroup.Visible = e;
        }

        internal void SetHelpLinkVisible(bool e)
        {
            // Puts the link just right of the expiry label's current right edge, so call this
            // after that label's text is set.
            helpLink.Location = new Point(expiryLabel.Right, helpLink.Location.Y);
            helpLink.Visible = e;
        }

        internal void SetBuyUrl(string e)
        {
            this.buyUrl = e;
        }

        internal void SetHelpText(string e)
        {
            helpLink.Text = e;
        }

        internal void SetForumUrl(string e)
        {
            this.forumUrl = e;
        }

        internal void SetHelpUrl(string e)
        {
            this.helpUrl = e;
        }

        internal void SetContactUrl(string e)
        {
            this.contactUrl = e;
        }

        internal string GetContactUrl()
        {
            return contactUrl;
        }

        internal void SetWebsiteUrl(string e)
        {
            this.websiteUrl = e;
            // Shows the URL with the resource prefix removed. A null URL throws here.
            websiteLink.Text = websiteUrl.Replace(ResourceStrings.StringTable.GetString(12966), string.Empty);
        }

        internal string GetWebsiteUrl()
        {
            return websiteUrl;
        }

        internal void SetPurchaseUrl(string e)
        {
            this.purchaseUrl = e;
        }

        [Obfuscation(Exclude = false, Feature = "stringencryption")]
        internal void ShowResult(Dispatcher.PlaybackInfo e, LicenseEntry g)
        {
            string message = ResourceStrings.StringTable.GetString(1622);
            statusLabel.ForeColor = Color.Red;
            needsCheck = true;
            switch (e.Result)
            {
            case Dispatcher.ResultCode.None:
                message = ResourceStrings.StringTable.GetString(179524);
                needsCheck = false;
                break;
            case Dispatcher.ResultCode.Invalid:
                message = ResourceStrings.StringTable.GetString(179454);
                break;
            case Dispatcher.ResultCode.Expired:
                message = ResourceStrings.StringTable.GetString(179358);
                break;
            case Dispatcher.ResultCode.Pending:
                message = ResourceStrings.StringTable.GetString(179272);
                break;
            case Dispatcher.ResultCode.LimitReached:
                message = ResourceStrings.StringTable.GetString(179308) + (panelState == PanelState.Online ? ResourceStrings.StringTable.GetString(179332) : ResourceStrings.StringTable.GetString(43250));
                break;
            case Dispatcher.ResultCode.Activated:
                // With no licence entry, for example the call from OnLoad, nothing is saved or
                // signalled and only the message is shown.
                if (g != null)
                {
                    if (g is OnlineLicense)
                    {
                        // For an online licence the stored activation is refreshed first, and the
                        // offline configuration is reset only when a stored online record loads.
                        licenseStore.RefreshActivation();
                        OnlineLicense stored = new OnlineLicense(licenseStore);
                        if (stored.Load())
                        {
                            new ConfigLoader().Reset();
                        }
                    }
                    else if (g is ConfigLoader)
                    {
                        licenseChecker.ClearStoredRecord();
                    }
                    // The licence is saved before the signal below, so a process woken by it reads
                    // the new licence.
                    g.Save();
                    try
                    {
                        // The named event grants full control to Everyone so processes under other
                        // accounts can open and wait on it. It is auto-reset, so one Set releases
                        // at most one waiter. Any failure here is only logged, because the licence
                        // is already saved.
                        SecurityIdentifier everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                        EventWaitHandleSecurity security = new EventWaitHandleSecurity();
                        EventWaitHandleAccessRule rule = new EventWaitHandleAccessRule(everyone, EventWaitHandleRights.FullControl, AccessControlType.Allow);
                        security.AddAccessRule(rule);
                        bool createdNew;
                        EventWaitHandle handle = new EventWaitHandle(false, EventResetMode.AutoReset, ResourceStrings.StringTable.GetString(179548), out createdNew, security);
                        handle.Set();
                        handle.Close();
                        handle = null;
                    }
                    catch (Exception exception)
                    {
                        Diagnostics3.LogWriter.Write(ResourceStrings.StringTable.GetString(179580) + exception);
                    }
                }
                MediaFormat2[] formats = e.Formats;
                if (formats != null)
                {
                    StringBuilder builder = new StringBuilder();
                    foreach (MediaFormat2 format in formats)
                    {
                        builder.AppendFormat(ResourceStrings.StringTable.GetString(179690), format.Name);
                    }
                    // Each formatted entry is taken to end in a two-character separator, and the
                    // last one is trimmed. At two characters or fewer nothing is removed.
                    if (builder.Length > 2)
                    {
                        builder.Remove(builder.Length - 2, 2);
                    }
                    message = builder.ToString();
                    statusLabel.ForeColor = Color.DarkGreen;
                }
                else
                {
                    string prefix = panelState == PanelState.Online ? ResourceStrings.StringTable.GetString(179722) : ResourceStrings.StringTable.GetString(179704);
                    message = prefix + ResourceStrings.StringTable.GetString(179748);
                }
                needsCheck = false;
                break;
            default:
                break;
            }
            statusLabel.Text = message;
            Diagnostics3.LogWriter.Write(string.Concat(ResourceStrings.StringTable.GetString(179770), statusLabel.Text, ResourceStrings.StringTable.GetString(70542), nameTextBox.Text, ResourceStrings.StringTable.GetString(16840)));
            // Raised after every result, including failures, with the untrimmed text of both
            // boxes.
            if (HashComputed != null)
            {
                HashComputed(new KeyHash(nameTextBox.Text, keyTextBox.Text));
            }
        }

        [Obfuscation(Exclude = false, Feature = "stringencryption")]
        internal void ShowVersion(string e)
        {
            // A missing file, or a file version that is missing or cannot be parsed as a Version,
            // leaves the label unchanged.
            try
            {
                var version = new Version(FileVersionInfo.GetVersionInfo(e).FileVersion);
                versionLabel.Text = ResourceStrings.StringTable.GetString(179806) + version;
            }
            catch
            {
            }
        }

        internal string GetVersionText()
        {
            return versionLabel.Text;
        }

        /// <summary>
        /// Runs a synchronous activation only when the input changed or the last result did not
        /// succeed. Returns true once no check is pending.
        /// </summary>
        internal bool CheckActivation()
        {
            if (needsCheck)
            {
                RunActivation();
            }
            return !needsCheck;
        }

        [Obfuscation(Exclude = false, Feature = "stringencryption")]
        private void OnWebsiteLinkClicked(object sender, LinkLabelLinkClickedEventArgs ea)
        {
            // The link handlers ignore any failure to start the URL, including an unset one.
            try
            {
                Process.Start(websiteUrl);
            }
            catch
            {
            }
        }

        [Obfuscation(Exclude = false, Feature = "stringencryption")]
        private void OnContactLinkClicked(object sender, LinkLabelLinkClickedEventArgs ea)
        {
            try
            {
                Process.Start(contactUrl);
            }
            catch
            {
            }
        }

        [Obfuscation(Exclude = false, Feature = "stringencryption")]
        private void OnActionButtonClick(object sender, EventArgs ea)
        {
            try
            {
                Process.Start(helpUrl);
            }
            catch
            {
            }
        }

        [Obfuscation(Exclude = false, Feature = "stringencryption")]
        private void OnPurchaseLinkClicked(object sender, LinkLabelLinkClickedEventArgs ea)
        {
            try
            {
                Process.Start(purchaseUrl);
            }
            catch
            {
            }
        }

        private void OnForumLinkClicked(object sender, LinkLabelLinkClickedEventArgs ea)
        {
            try
            {
                Process.Start(forumUrl);
            }
            catch
            {
            }
        }

        private void OnHomeLinkClicked(object sender, LinkLabelLinkClickedEventArgs ea)
        {
            try
            {
                Process.Start(websiteUrl);
            }
            catch
            {
            }
        }

        private void OnHelpLinkClicked(object sender, LinkLabelLinkClickedEventArgs ea)
        {
            try
            {
                Process.Start(buyUrl);
            }
            catch
            {
            }
        }

        [Obfuscation(Exclude = false, Feature = "stringencryption")]
        private void OnActivateClick(object sender, EventArgs ea)
        {
            Diagnostics3.LogWriter.Write(ResourceStrings.StringTable.GetString(179088));
            RunActivation();
        }

        [Obfuscation(Exclude = false, Feature = "stringencryption")]
        private void RunActivation()
        {
            string userName;
            string key;
            LicenseEntry license;
            LicenseSettings settings;
            Dispatcher.PlaybackInfo info;

            // The button is disabled for the whole attempt and re-enabled at the end. The catch
            // below swallows every exception, so that line is always reached.
            activateButton.Enabled = false;
            statusLabel.ForeColor = Color.SlateGray;
            try
            {
                userName = nameTextBox.Text.Trim();
                key = keyTextBox.Text.Trim();
                license = null;
                // If panelState is neither value, a null licence is added to the settings.
                switch (this.panelState)
                {
                case PanelState.Offline:
                    license = new ConfigLoader(userName, key);
                    break;
                case PanelState.Online:
                    license = new OnlineLicense(licenseChecker, userName, key);
                    break;
                }
                settings = new LicenseSettings();
                settings.AddLicense(license);
                // Verify, then Apply before the callbacks run, so callbacks observe the applied
                // result. ShowResult comes last and saves the licence only on success.
                info = Dispatcher.Verify(settings);
                Dispatcher.Apply(info);
                if (activationCallback != null)
                {
                    activationCallback.Invoke();
                }
                ShowResult(info, license);
            }
            catch (Exception exception)
            {
                if (ErrorOccurred != null)
                {
                    // Errors reach the UI only through ErrorOccurred. With no subscriber the
                    // failure is silent.
                    ErrorOccurred("パスワード評価中に次の例外が発生しました。" + exception.Message);
                }
            }
            activateButton.Enabled = true;
        }

        internal void SetActionButton(string e, bool g, bool o)
        {
            actionButton.Text = e;
            actionButton.Enabled = g;
            actionButton.Visible = o;
        }

        internal void SetExpiryWarning(string e, bool g)
        {
            expiryLabel.Text = e;
            expiryLabel.Visible = g;
        }

        internal void SetTitle(string e)
        {
            titleLabel.Text = e;
            // The purchase link is placed 2 pixels into the title's right edge so it follows the
            // title width.
            purchaseLink.Location = new Point(titleLabel.Location.X + titleLabel.Width - 2, purchaseLink.Location.Y);
        }

        /// <summary>
        /// Any edit marks the input as needing a check and reports a status change before the mode
        /// is recomputed.
        /// </summary>
        private void OnInputChanged(object sender, EventArgs ea)
        {
            string userName;
            string key;
            bool ready;

            needsCheck = true;
            if (StatusChanged != null)
            {
                StatusChanged.Invoke(this, new EventArgs());
            }
            statusLabel.ForeColor = Color.SlateGray;
            userName = nameTextBox.Text.Trim();
            key = keyTextBox.Text.Trim();
            if (userName.Length <= 0)
            {
                ready = false;
            }
            else
            {
                ready = key.Trim().Length > 0;
            }
            // A name containing the marker string switches to online mode. There the button
            // depends on the checker's key format test and a live request made on every keystroke,
            // and ready is ignored.
            if (userName.Contains(ResourceStrings.StringTable.GetString(2260)))
            {
                SetPanelState(PanelState.Online);
                activateButton.Enabled = licenseChecker.IsKeyWellFormed(key) && licenseChecker.RequestActivation(userName, key).GetState() == ActivationState.Valid;
                return;
            }
            // In offline mode the button needs only a non-empty trimmed name and key.
            SetPanelState(PanelState.Offline);
            activateButton.Enabled = ready;
        }

        protected override void Dispose(bool e)
        {
            if (e && components != null)
            {
                components.Dispose();
            }
            base.Dispose(e);
        }

        [Obfuscation(Exclude = false, Feature = "stringencryption")]
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ActivationForm));

            this.keyTextBox = new TextBox();
            this.nameTextBox = new TextBox();
            this.statusLabel = new Label();
            this.linksLabel = new Label();
            this.keyCaptionLabel = new Label();
            this.nameCaptionLabel = new Label();
            this.statusCaptionLabel = new Label();
            this.expiryLabel = new Label();
            this.noteLabel = new Label();
            this.versionLabel = new Label();
            this.creditLabel = new Label();
            this.titleLabel = new Label();
            this.contactLink = new LinkLabel();
            this.purchaseLink = new LinkLabel();
            this.websiteLink = new LinkLabel();
            this.forumLink = new LinkLabel();
            this.activateButton = new Button();
            this.actionButton = new Button();
            this.activationGroup = new GroupBox();
            this.logoPictureBox = new PictureBox();
            this.firstPictureBox = new PictureBox();
            this.secondPictureBox = new PictureBox();
            this.linksGroup = new GroupBox();
            this.homeLink = new LinkLabel();
            this.helpLink = new LinkLabel();
            this.activationGroup.SuspendLayout();
            ((ISupportInitialize)this.logoPictureBox).BeginInit();
            ((ISupportInitialize)this.firstPictureBox).BeginInit();
            ((ISupportInitialize)this.secondPictureBox).BeginInit();
            this.linksGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // keyTextBox
            // 
            this.keyTextBox.Location = new Point(88, 52);
            this.keyTextBox.Margin = new Padding(3, 3, 8, 3);
            this.keyTextBox.Name = "__txtFileNameFilog";
            this.keyTextBox.Size = new Size(455, 21);
            this.keyTextBox.TabIndex = 1;
            this.keyTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.keyTextBox.Font = new Font("MS UI Gothic", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            // 
            // nameTextBox
            // 
            this.nameTextBox.Location = new Point(88, 23);
            this.nameTextBox.Margin = new Padding(3, 6, 8, 6);
            this.nameTextBox.Name = "__txtPasswordArtifacts";
            this.nameTextBox.Size = new Size(455, 21);
            this.nameTextBox.TabIndex = 0;
            this.nameTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.nameTextBox.Font = new Font("MS UI Gothic", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            // 
            // statusLabel
            // 
            this.statusLabel.Location = new Point(86, 83);
            this.statusLabel.Margin = new Padding(3, 6, 3, 6);
            this.statusLabel.Name = "__lblPasswordValidationResult";
            this.statusLabel.Size = new Size(284, 37);
            this.statusLabel.TabIndex = 31;
            this.statusLabel.Text = "n/a";
            this.statusLabel.ForeColor = Color.Red;
            this.statusLabel.Font = new Font("MS UI Gothic", 9f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.statusLabel.BackColor = Color.Transparent;
            // 
            // linksLabel
            // 
            this.linksLabel.Location = new Point(9, 14);
            this.linksLabel.Margin = new Padding(3, 14, 3, 0);
            this.linksLabel.Name = "__groupBox1";
            this.linksLabel.Size = new Size(190, 33);
            this.linksLabel.TabIndex = 71;
            this.linksLabel.Text = "　";
            this.linksLabel.Anchor = AnchorStyles.Right;
            this.linksLabel.Font = new Font("MS UI Gothic", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.linksLabel.BackColor = Color.Transparent;
            // 
            // keyCaptionLabel
            // 
            this.keyCaptionLabel.Location = new Point(8, 53);
            this.keyCaptionLabel.Name = "_Label2";
            this.keyCaptionLabel.Size = new Size(74, 16);
            this.keyCaptionLabel.TabIndex = 35;
            this.keyCaptionLabel.Text = "（ XXXXXXXXX ）";
            this.keyCaptionLabel.TextAlign = ContentAlignment.MiddleRight;
            this.keyCaptionLabel.BackColor = Color.Transparent;
            // 
            // nameCaptionLabel
            // 
            this.nameCaptionLabel.Location = new Point(8, 24);
            this.nameCaptionLabel.Name = "RgAaFUiWSV";
            this.nameCaptionLabel.Size = new Size(74, 16);
            this.nameCaptionLabel.TabIndex = 36;
            this.nameCaptionLabel.Text = "（ XXXXXXXXX ）";
            this.nameCaptionLabel.TextAlign = ContentAlignment.MiddleRight;
            this.nameCaptionLabel.BackColor = Color.Transparent;
            // 
            // statusCaptionLabel
            // 
            this.statusCaptionLabel.AutoSize = true;
            this.statusCaptionLabel.Location = new Point(40, 84);
            this.statusCaptionLabel.Margin = new Padding(3, 6, 3, 6);
            this.statusCaptionLabel.Name = "_Label4";
            this.statusCaptionLabel.Size = new Size(42, 13);
            this.statusCaptionLabel.TabIndex = 37;
            this.statusCaptionLabel.Text = "（  ）";
            this.statusCaptionLabel.TextAlign = ContentAlignment.MiddleRight;
            this.statusCaptionLabel.BackColor = Color.Transparent;
            // 
            // expiryLabel
            // 
            this.expiryLabel.AutoSize = true;
            this.expiryLabel.Location = new Point(7, 170);
            this.expiryLabel.Margin = new Padding(3, 14, 3, 0);
            this.expiryLabel.Name = "_Label12";
            this.expiryLabel.Size = new Size(81, 13);
            this.expiryLabel.TabIndex = 54;
            this.expiryLabel.Text = "パスワードルール";
            this.expiryLabel.Visible = false;
            this.expiryLabel.Font = new Font("MS UI Gothic", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.expiryLabel.BackColor = Color.Transparent;
            // 
            // noteLabel
            // 
            this.noteLabel.Location = new Point(7, 260);
            this.noteLabel.Name = "LLaaktG1Q7";
            this.noteLabel.Size = new Size(272, 16);
            this.noteLabel.TabIndex = 51;
            this.noteLabel.Text = "指定したファイル名は既に想定外の別の Hasharray に存在しています。";
            this.noteLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.noteLabel.Font = new Font("MS UI Gothic", 6.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.noteLabel.ForeColor = SystemColors.ControlText;
            this.noteLabel.BackColor = Color.Transparent;
            // 
            // versionLabel
            // 
            this.versionLabel.Location = new Point(426, 254);
            this.versionLabel.Margin = new Padding(3, 0, 8, 0);
            this.versionLabel.Name = "Label7";
            this.versionLabel.Size = new Size(136, 16);
            this.versionLabel.TabIndex = 50;
            this.versionLabel.Text = "Ver";
            this.versionLabel.TextAlign = ContentAlignment.BottomRight;
            this.versionLabel.Font = new Font("MS UI Gothic", 6.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.versionLabel.ForeColor = SystemColors.ControlText;
            this.versionLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.versionLabel.BackColor = Color.Transparent;
            // 
            // creditLabel
            // 
            this.creditLabel.Location = new Point(7, 276);
            this.creditLabel.Name = "Label15";
            this.creditLabel.Size = new Size(336, 24);
            this.creditLabel.TabIndex = 52;
            this.creditLabel.Text = "提供: Garvetra - Apache License version2.0";
            this.creditLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.creditLabel.Font = new Font("MS UI Gothic", 6.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.creditLabel.ForeColor = SystemColors.ControlText;
            this.creditLabel.BackColor = Color.Transparent;
            // 
            // titleLabel
            // 
            this.titleLabel.AutoSize = true;
            this.titleLabel.Location = new Point(7, 11);
            this.titleLabel.Margin = new Padding(8, 0, 8, 0);
            this.titleLabel.Name = "Label1";
            this.titleLabel.Size = new Size(410, 13);
            this.titleLabel.TabIndex = 49;
            this.titleLabel.Text = "（ ＊ 事前に PIN 番号、PIN カード、YubiKey 等、1 つ以上の認証デバイスを用意してください ）";
            this.titleLabel.Font = new Font("MS UI Gothic", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.titleLabel.BackColor = Color.Transparent;
            // 
            // contactLink
            // 
            this.contactLink.Location = new Point(490, 270);
            this.contactLink.Margin = new Padding(3, 0, 8, 0);
            this.contactLink.Name = "LinkLabel2";
            this.contactLink.Size = new Size(72, 16);
            this.contactLink.TabIndex = 47;
            this.contactLink.TabStop = true;
            this.contactLink.Text = "アクセスを許可する";
            this.contactLink.TextAlign = ContentAlignment.BottomRight;
            this.contactLink.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.contactLink.Font = new Font("MS UI Gothic", 6.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.contactLink.BackColor = Color.Transparent;
            this.contactLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnContactLinkClicked);
            // 
            // purchaseLink
            // 
            this.purchaseLink.AutoSize = true;
            this.purchaseLink.Location = new Point(416, 11);
            this.purchaseLink.Margin = new Padding(3, 6, 3, 6);
            this.purchaseLink.Name = "LinkLabel3";
            this.purchaseLink.Size = new Size(145, 13);
            this.purchaseLink.TabIndex = 2;
            this.purchaseLink.TabStop = true;
            this.purchaseLink.Text = "Hasharray を 32 ビットで起動する";
            this.purchaseLink.TextAlign = ContentAlignment.MiddleLeft;
            this.purchaseLink.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.purchaseLink.Font = new Font("MS UI Gothic", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.purchaseLink.BackColor = Color.Transparent;
            this.purchaseLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnPurchaseLinkClicked);
            // 
            // websiteLink
            // 
            this.websiteLink.Location = new Point(450, 284);
            this.websiteLink.Margin = new Padding(3, 0, 8, 0);
            this.websiteLink.Name = "LinkLabel5";
            this.websiteLink.Size = new Size(112, 16);
            this.websiteLink.TabIndex = 48;
            this.websiteLink.TabStop = true;
            this.websiteLink.Text = "Hasharray login 仕様";
            this.websiteLink.TextAlign = ContentAlignment.BottomRight;
            this.websiteLink.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.websiteLink.Font = new Font("MS UI Gothic", 6.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.websiteLink.BackColor = Color.Transparent;
            this.websiteLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnWebsiteLinkClicked);
            // 
            // forumLink
            // 
            this.forumLink.AutoSize = true;
            this.forumLink.Location = new Point(378, 84);
            this.forumLink.Margin = new Padding(3, 6, 3, 6);
            this.forumLink.Name = "LinkLabel6";
            this.forumLink.Size = new Size(87, 13);
            this.forumLink.TabIndex = 39;
            this.forumLink.TabStop = true;
            this.forumLink.Text = "バージョン情報";
            this.forumLink.TextAlign = ContentAlignment.MiddleLeft;
            this.forumLink.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.forumLink.Font = new Font("MS UI Gothic", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.forumLink.BackColor = Color.Transparent;
            this.forumLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnForumLinkClicked);
            // 
            // activateButton
            // 
            this.activateButton.Enabled = false;
            this.activateButton.Location = new Point(471, 79);
            this.activateButton.Margin = new Padding(3, 6, 8, 6);
            this.activateButton.Name = "__btnLoad";
            this.activateButton.Size = new Size(72, 22);
            this.activateButton.TabIndex = 38;
            this.activateButton.Text = "ロード(&O)";
            this.activateButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.activateButton.Font = new Font("MS UI Gothic", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.activateButton.ForeColor = SystemColors.ControlText;
            this.activateButton.Click += new EventHandler(this.OnActivateClick);
            // 
            // actionButton
            // 
            this.actionButton.Location = new Point(478, 167);
            this.actionButton.Margin = new Padding(3, 6, 8, 6);
            this.actionButton.Name = "__btnClose";
            this.actionButton.Size = new Size(72, 22);
            this.actionButton.TabIndex = 3;
            this.actionButton.Text = "閉じる";
            this.actionButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.actionButton.Font = new Font("MS UI Gothic", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.actionButton.ForeColor = SystemColors.ControlText;
            this.actionButton.Click += new EventHandler(this.OnActionButtonClick);
            // 
            // activationGroup
            // 
            this.activationGroup.Controls.Add(this.forumLink);
            this.activationGroup.Controls.Add(this.activateButton);
            this.activationGroup.Controls.Add(this.statusCaptionLabel);
            this.activationGroup.Controls.Add(this.nameCaptionLabel);
            this.activationGroup.Controls.Add(this.keyCaptionLabel);
            this.activationGroup.Controls.Add(this.nameTextBox);
            this.activationGroup.Controls.Add(this.keyTextBox);
            this.activationGroup.Controls.Add(this.statusLabel);
            this.activationGroup.Location = new Point(7, 27);
            this.activationGroup.Margin = new Padding(8, 3, 8, 3);
            this.activationGroup.Name = "Frm7zWMTBlj7NN";
            this.activationGroup.Size = new Size(554, 131);
            this.activationGroup.TabIndex = 46;
            this.activationGroup.TabStop = false;
            this.activationGroup.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            // 
            // logoPictureBox
            // 
            this.logoPictureBox.Image = (Image)resources.GetObject("__picProductIcon.Image");
            this.logoPictureBox.Location = new Point(10, 199);
            this.logoPictureBox.Name = "__picProductIcon";
            this.logoPictureBox.Size = new Size(165, 56);
            this.logoPictureBox.TabIndex = 53;
            this.logoPictureBox.TabStop = false;
            this.logoPictureBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            // 
            // firstPictureBox
            // 
            this.firstPictureBox.Image = (Image)resources.GetObject("PictureBox1.Image");
            this.firstPictureBox.Location = new Point(276, 14);
            this.firstPictureBox.Name = "PictureBox1";
            this.firstPictureBox.Size = new Size(82, 28);
            this.firstPictureBox.TabIndex = 69;
            this.firstPictureBox.TabStop = false;
            this.firstPictureBox.Anchor = AnchorStyles.Right;
            // 
            // secondPictureBox
            // 
            this.secondPictureBox.Image = (Image)resources.GetObject("PictureBox2.Image");
            this.secondPictureBox.Location = new Point(198, 13);
            this.secondPictureBox.Name = "PictureBox2";
            this.secondPictureBox.Size = new Size(70, 29);
            this.secondPictureBox.TabIndex = 72;
            this.secondPictureBox.TabStop = false;
            this.secondPictureBox.Anchor = AnchorStyles.Right;
            // 
            // linksGroup
            // 
            this.linksGroup.Controls.Add(this.linksLabel);
            this.linksGroup.Controls.Add(this.firstPictureBox);
            this.linksGroup.Controls.Add(this.secondPictureBox);
            this.linksGroup.Controls.Add(this.homeLink);
            this.linksGroup.Location = new Point(197, 199);
            this.linksGroup.Name = "Frm2RxGvYhGaJ";
            this.linksGroup.Size = new Size(364, 48);
            this.linksGroup.TabIndex = 73;
            this.linksGroup.TabStop = false;
            this.linksGroup.Visible = false;
            // 
            // homeLink
            // 
            this.homeLink.AutoSize = true;
            this.homeLink.Location = new Point(122, 27);
            this.homeLink.Margin = new Padding(3, 0, 8, 0);
            this.homeLink.Name = "LinkLabel1";
            this.homeLink.Size = new Size(61, 13);
            this.homeLink.TabIndex = 68;
            this.homeLink.TabStop = true;
            this.homeLink.Text = "ハッシュ化$I;";
            this.homeLink.Anchor = AnchorStyles.Right;
            this.homeLink.Font = new Font("MS UI Gothic", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.homeLink.BackColor = Color.Transparent;
            this.homeLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnHomeLinkClicked);
            // 
            // helpLink
            // 
            this.helpLink.AutoSize = true;
            this.helpLink.Location = new Point(92, 170);
            this.helpLink.Margin = new Padding(3, 6, 3, 6);
            this.helpLink.Name = "__lblRootCheckText";
            this.helpLink.Size = new Size(75, 13);
            this.helpLink.TabIndex = 75;
            this.helpLink.TabStop = true;
            this.helpLink.Text = ":access: ファイルのパスが正規化されませんでした。";
            this.helpLink.TextAlign = ContentAlignment.MiddleLeft;
            this.helpLink.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.helpLink.Font = new Font("MS UI Gothic", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.helpLink.BackColor = Color.Transparent;
            this.helpLink.Visible = false;
            this.helpLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnHelpLinkClicked);
            // 
            // ActivationForm
            // 
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.Controls.Add(this.helpLink);
            this.Controls.Add(this.actionButton);
            this.Controls.Add(this.purchaseLink);
            this.Controls.Add(this.contactLink);
            this.Controls.Add(this.websiteLink);
            this.Controls.Add(this.creditLabel);
            this.Controls.Add(this.noteLabel);
            this.Controls.Add(this.activationGroup);
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.logoPictureBox);
            this.Controls.Add(this.linksGroup);
            this.Controls.Add(this.versionLabel);
            this.Controls.Add(this.expiryLabel);
            this.Font = new Font("MS UI Gothic", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.Name = "PasswordView";
            this.Size = new Size(568, 311);
            this.activationGroup.ResumeLayout(false);
            this.activationGroup.PerformLayout();
            ((ISupportInitialize)this.logoPictureBox).EndInit();
            ((ISupportInitialize)this.firstPictureBox).EndInit();
            ((ISupportInitialize)this.secondPictureBox).EndInit();
            this.linksGroup.ResumeLayout(false);
            this.linksGroup.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
