/*
 * A WinForms user control that shows a download speed test, processor and memory ratings, a stored
 * CPU benchmark, an update check, and the installed antivirus and firewall products. Slow work
 * runs on background threads: the benchmark and three chained, overlapping downloads. Each of
 * these posts its result back with BeginInvoke, so fields such as transferResults, bytesReceived
 * and the labels are only changed on the UI thread. OnLoad creates the window handle first,
 * because the workers check IsHandleCreated before each post and stop reading once it is gone.
 * Properties set by the host, such as the download base URL, update URL, channel, server name and
 * support text, must be assigned before the speed test or update check reads them.
 */
using System;
using System.Text;
using Benchmarking;
using HtkJSeBvm6As3dyZ716;

namespace SpeedTestApp
{
    /// <summary>
    /// Hardware values and the product lists come from one SecurityScanner instance. The benchmark
    /// score is read from and written to SettingsStore. Results are shown as text on a coloured
    /// panel, graded by fixed thresholds in each Show method.
    /// </summary>
    public class SpeedTestForm : System.Windows.Forms.UserControl
    {
        private string serverName;
        /// <summary>
        /// Holds one entry per finished download part, mapping the bytes received to that part's
        /// seconds. StartSpeedTest replaces it, and OnTransferDone computes the speed once it holds
        /// three entries.
        /// </summary>
        private System.Collections.Hashtable transferResults;
        /// <summary>
        /// Bytes reported by all three parts together. It drives the progress gauge and is reset by
        /// StartSpeedTest.
        /// </summary>
        private long bytesReceived;
        /// <summary>
        /// Lock taken by OnBenchmarkClick around the check-and-start of a benchmark run.
        /// </summary>
        private object syncRoot;
        /// <summary>
        /// Time of the first part's first non-empty read. OnTransferDone measures the whole test
        /// from here.
        /// </summary>
        private System.DateTime transferStart;
        /// <summary>
        /// Last gauge value that was seen, so the percentage is logged at most once per distinct
        /// gauge step.
        /// </summary>
        private int lastProgressValue;
        /// <summary>
        /// Last result in kilobits per second. It is 0 before any test and after a failed part.
        /// </summary>
        private double currentSpeed;
        /// <summary>
        /// Source of processor capacity, clock speed, physical memory, security products and update
        /// checks.
        /// </summary>
        private readonly SecurityProbe.SecurityScanner scanner;
        private string updateUrl;
        private string updateChannel;
        private string supportInfo;
        /// <summary>
        /// Can be rewritten by DownloadFirstPart's retry path. Later parts read the field when they
        /// build their own URLs.
        /// </summary>
        private string downloadBaseUrl;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel layoutTable;
        private System.Windows.Forms.GroupBox speedGroup;
        private System.Windows.Forms.Button speedTestButton;
        private System.Windows.Forms.Label speedDescriptionLabel;
        private System.Windows.Forms.Label speedCaptionLabel;
        private System.Windows.Forms.Panel speedPanel;
        private System.Windows.Forms.Label speedValueLabel;
        private ProgressGauge speedProgress;
        private System.Windows.Forms.GroupBox updateGroup;
        private System.Windows.Forms.Button checkUpdateButton;
        private System.Windows.Forms.CheckBox autoCheckBox;
        private System.Windows.Forms.GroupBox hardwareGroup;
        private System.Windows.Forms.Panel memoryPanel;
        private System.Windows.Forms.Label memoryValueLabel;
        private System.Windows.Forms.Label hardwareDescriptionLabel;
        private System.Windows.Forms.Panel processorPanel;
        private System.Windows.Forms.Label processorValueLabel;
        private System.Windows.Forms.Label memoryCaptionLabel;
        private System.Windows.Forms.Label processorCaptionLabel;
        private System.Windows.Forms.GroupBox benchmarkGroup;
        private System.Windows.Forms.Panel benchmarkPanel;
        private System.Windows.Forms.Label benchmarkValueLabel;
        private System.Windows.Forms.Button benchmarkButton;
        private System.Windows.Forms.Label benchmarkDescriptionLabel;
        private System.Windows.Forms.Label benchmarkCaptionLabel;
        private System.Windows.Forms.GroupBox securityGroup;
        private System.Windows.Forms.Button securityRefreshButton;
        private System.Windows.Forms.Label antivirusCaptionLabel;
        private System.Windows.Forms.TextBox antivirusTextBox;
        private System.Windows.Forms.Label systemInfoLabel;
        private System.Windows.Forms.Label securityDescriptionLabel;
        private System.Windows.Forms.Label firewallCaptionLabel;
        private System.Windows.Forms.TextBox firewallTextBox;
        /// <summary>
        /// Raised when the auto-check box changes and when AutoCheck is assigned.
        /// </summary>
        internal event System.EventHandler SelectionChanged;

        /// <summary>
        /// Controls must exist before anything else touches them, so InitializeComponent runs
        /// first.
        /// </summary>
        public SpeedTestForm()
        {
            InitializeComponent();
            scanner = new SecurityProbe.SecurityScanner();
            syncRoot = new object();
        }

        /// <summary>Where the speed test's download files are served.</summary>
        internal string DownloadBaseUrl
        {
            set
            {
                downloadBaseUrl = value;
            }
        }

        /// <summary>
        /// At design time this does nothing, so the designer never scans hardware or starts network
        /// traffic.
        /// </summary>
        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            if (!DesignMode)
            {
                // Forces the window handle to exist before the speed test starts. Workers post
                // only while IsHandleCreated is true, so without a handle they would drop every
                // result.
                CreateControl();
                RefreshSecurityProducts(null, null);
                RefreshDisplay(true);
            }
        }

        /// <summary>
        /// Forwards the checkbox's CheckedChanged, keeping its sender and arguments.
        /// </summary>
        private void OnAutoCheckChanged(object sender, System.EventArgs args)
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(sender, args);
            }
        }

        internal string ServerName
        {
            get
            {
                return serverName;
            }
            set
            {
                serverName = value;
                // The group title is the server name wrapped between two resource strings, so it
                // changes with every assignment.
                updateGroup.Text = ResourceStrings.StringTable.GetString(215858) + serverName + ResourceStrings.StringTable.GetString(215880);
            }
        }

        internal bool AutoCheck
        {
            get
            {
                return autoCheckBox.Checked;
            }
            set
            {
                autoCheckBox.Checked = value;
                // Raised explicitly after the assignment, so listeners are told even when the
                // value did not change. A real change also reaches them through CheckedChanged.
                if (SelectionChanged != null)
                {
                    SelectionChanged(this, new System.EventArgs());
                }
            }
        }

        internal string UpdateUrl
        {
            set
            {
                updateUrl = value;
            }
        }

        internal string UpdateChannel
        {
            set
            {
                updateChannel = value;
            }
        }

        internal string SupportInfo
        {
            set
            {
                supportInfo = value;
            }
        }

        /// <summary>
        /// Read by the host after a test. The value is only updated on the UI thread by
        /// ShowThroughput.
        /// </summary>
        internal double CurrentSpeed
        {
            get
            {
                return currentSpeed;
            }
        }

        /// <summary>
        /// Recomputes every hardware and benchmark display from the scanner and settings. When
        /// startSpeedTest is true it also begins a new download test.
        /// </summary>
        internal void RefreshDisplay(bool startSpeedTest)
        {
            ShowProcessorRating(scanner.ProcessorCapacity);
            ShowMemoryRating(scanner.PhysicalMemoryBytes);
            systemInfoLabel.Text = AppEnvironment.AccountFlags.GetSystemDescription() + ResourceStrings.StringTable.GetString(37114);
            ShowBenchmarkResult(SettingsStore.GetBenchmarkSeconds());
            // Logs the maximum clock speed divided by 1000 and rounded to one decimal; for
            // example, 3400 is logged as 3.4.
            Diagnostics3.LogWriter.Write(ResourceStrings.StringTable.GetString(215918) + System.Math.Round(scanner.MaxClockSpeed / 1000d, 1) + ResourceStrings.StringTable.GetString(215952));
            if (startSpeedTest)
            {
                StartSpeedTest(null, null);
            }
        }

        /// <summary>
        /// The check runs synchronously on the UI thread, so the button is disabled and the wait
        /// cursor set first. RunUpdateCheck restores both in its finally block.
        /// </summary>
        private void OnCheckUpdateClick(object sender, System.EventArgs args)
        {
            checkUpdateButton.Enabled = false;
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            RunUpdateCheck();
        }

        /// <summary>
        /// Can be called from any thread. Off the UI thread it queues itself through BeginInvoke.
        /// </summary>
        private void RestoreUpdateButton()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new UiRefreshHandler(RestoreUpdateButton));
            }

            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            checkUpdateButton.Enabled = true;
        }

        /// <summary>
        /// Asks the scanner about the update, then shows one of three dialogs: an offer to
        /// download, the current-version notice, or an error that includes supportInfo. Every path
        /// ends in RestoreUpdateButton.
        /// </summary>
        private void RunUpdateCheck()
        {
            try
            {
                try
                {
                    Diagnostics3.LogWriter.Write(ResourceStrings.StringTable.GetString(215964) + updateUrl);
                    SecurityProbe.SecurityScanner.UpdateCheck check = scanner.CheckForUpdate(updateUrl, updateChannel);
                    // A missing result is turned into an exception, so it reaches the outer catch
                    // and the error dialog like any other failure.
                    if (check == null)
                    {
                        throw new System.ApplicationException(ResourceStrings.StringTable.GetString(216000));
                    }

                    // The download is offered only when an update exists and neither platform
                    // feature is active. In every other case, including an available update on a
                    // restricted setup, the else branch shows the latest version instead.
                    if (check.IsUpdateAvailable && !PlatformChecks.IsActive(PlatformFeature.ManagedInstall) && !PlatformChecks.IsActive(PlatformFeature.RestrictedAccount))
                    {
                        Diagnostics3.LogWriter.Write(ResourceStrings.StringTable.GetString(216094) + check.LatestVersion);
                        string message = string.Concat(new string[] { ResourceStrings.StringTable.GetString(216144), serverName, ResourceStrings.StringTable.GetString(216182), check.LatestVersion, ResourceStrings.StringTable.GetString(216364), serverName, ResourceStrings.StringTable.GetString(52694) });
                        System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(message, ResourceStrings.StringTable.GetString(216376), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
                        if (result == System.Windows.Forms.DialogResult.Yes)
                        {
                            try
                            {
                                System.Uri target;
                                // Only an absolute http or https address is opened. Anything else
                                // throws, and the catch below reports it with the offered URL.
                                if (!System.Uri.TryCreate(check.DownloadUrl, System.UriKind.Absolute, out target) || (target.Scheme != System.Uri.UriSchemeHttp && target.Scheme != System.Uri.UriSchemeHttps))
                                {
                                    throw new System.InvalidOperationException();
                                }

                                // Starts the process with the URL as its file name, leaving the
                                // system to handle the address.
                                System.Diagnostics.Process process = new System.Diagnostics.Process();
                                process.StartInfo.FileName = target.AbsoluteUri;
                                process.Start();
                            }
                            catch (System.Exception)
                            {
                                // Reached when the address is rejected or the process fails to
                                // start. The raw DownloadUrl is shown so the user can open it by
                                // hand.
                                Diagnostics3.LogWriter.Write(ResourceStrings.StringTable.GetString(216404) + check.DownloadUrl + ResourceStrings.StringTable.GetString(216498));
                                System.Windows.Forms.MessageBox.Show(string.Concat(new string[] { ResourceStrings.StringTable.GetString(216578), check.DownloadUrl, ResourceStrings.StringTable.GetString(216676), serverName, ResourceStrings.StringTable.GetString(12948) }), ResourceStrings.StringTable.GetString(216376), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                            }
                        }
                    }
                    else
                    {
                        // Also covers the case where no update is available, and reports
                        // check.LatestVersion.
                        Diagnostics3.LogWriter.Write(ResourceStrings.StringTable.GetString(216866) + check.LatestVersion);
                        System.Windows.Forms.MessageBox.Show(string.Concat(new string[] { ResourceStrings.StringTable.GetString(216968), serverName, ResourceStrings.StringTable.GetString(7474), check.LatestVersion, ResourceStrings.StringTable.GetString(12948) }), ResourceStrings.StringTable.GetString(216376), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                    }
                }
                catch (System.Exception ex)
                {
                    // Catches failures from the scanner call and the null result. The message
                    // shows ex.Message followed by supportInfo.
                    Diagnostics3.LogWriter.Write(ResourceStrings.StringTable.GetString(217064) + ex);
                    System.Windows.Forms.MessageBox.Show(string.Concat(new string[] { ResourceStrings.StringTable.GetString(217110), ex.Message, ResourceStrings.StringTable.GetString(217164), supportInfo, ResourceStrings.StringTable.GetString(12948) }), ResourceStrings.StringTable.GetString(216376), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                }
            }
            finally
            {
                // Runs after every path, including a declined offer, so the button is never left
                // disabled.
                RestoreUpdateButton();
            }
        }

        /// <summary>
        /// Rebuilds both text boxes from the scanner's current lists. It is called once from OnLoad
        /// with null arguments and again from the refresh button.
        /// </summary>
        private void RefreshSecurityProducts(object sender, System.EventArgs args)
        {
            antivirusTextBox.Text = string.Empty;
            firewallTextBox.Text = string.Empty;
            // Copies the scanner's sequence into an ArrayList so its Count can be checked before
            // enumerating.
            System.Collections.ArrayList products = new System.Collections.ArrayList(scanner.AntivirusProducts);
            if (products.Count == 0)
            {
                antivirusTextBox.Text = ResourceStrings.StringTable.GetString(217430);
            }
            else
            {
                foreach (SecurityTypes.SecurityProduct product in products)
                {
                    // The separator goes only between entries, never before the first one.
                    if (antivirusTextBox.Text.Length > 0)
                    {
                        antivirusTextBox.Text += ResourceStrings.StringTable.GetString(25290);
                    }

                    // Products that are UpToDate or Enabled are listed by name alone. Every other
                    // status adds one of two suffixes, chosen by whether the status is Disabled.
                    if (product.Status == SecurityTypes.SecurityProduct.ProductStatus.UpToDate || product.Status == SecurityTypes.SecurityProduct.ProductStatus.Enabled)
                    {
                        antivirusTextBox.Text += product.Name;
                    }
                    else
                    {
                        System.Windows.Forms.TextBox box = antivirusTextBox;
                        box.Text = box.Text + product.Name + ResourceStrings.StringTable.GetString(19202) + (product.Status == SecurityTypes.SecurityProduct.ProductStatus.Disabled ? ResourceStrings.StringTable.GetString(217482) : ResourceStrings.StringTable.GetString(217460));
                    }
                }
            }

            // The firewall list follows the same rules as the antivirus list, reusing the products
            // variable.
            products = new System.Collections.ArrayList(scanner.FirewallProducts);
            // An empty firewall list shows the same placeholder as an empty antivirus list and
            // ends the method.
            if (products.Count == 0)
            {
                firewallTextBox.Text = ResourceStrings.StringTable.GetString(217430);
                return;
            }

            foreach (SecurityTypes.SecurityProduct product in products)
            {
                if (firewallTextBox.Text.Length > 0)
                {
                    firewallTextBox.Text += ResourceStrings.StringTable.GetString(25290);
                }

                if (product.Status == SecurityTypes.SecurityProduct.ProductStatus.UpToDate || product.Status == SecurityTypes.SecurityProduct.ProductStatus.Enabled)
                {
                    firewallTextBox.Text += product.Name;
                }
                else
                {
                    System.Windows.Forms.TextBox box = firewallTextBox;
                    box.Text = box.Text + product.Name + ResourceStrings.StringTable.GetString(19202) + (product.Status == SecurityTypes.SecurityProduct.ProductStatus.Disabled ? ResourceStrings.StringTable.GetString(217482) : ResourceStrings.StringTable.GetString(217460));
                }
            }
        }

        /// <summary>
        /// Shows capacity divided by 1024, rounded to one decimal, and colours the panel by band.
        /// Below 1024 is red, below 2048 yellow, below 5120 yellow-green, and anything higher
        /// green. For example, 3000 shows 2.9 and is yellow-green.
        /// </summary>
        private void ShowProcessorRating(double capacity)
        {
            processorValueLabel.Text = System.Math.Round(capacity / 1024d, 1) + ResourceStrings.StringTable.GetString(217502);
            // A zero capacity replaces the number with a placeholder text but still colours the
            // panel red.
            if (capacity == 0d)
            {
                processorValueLabel.Text = ResourceStrings.StringTable.GetString(70818);
                processorPanel.BackColor = System.Drawing.Color.Red;
                processorValueLabel.ForeColor = System.Drawing.Color.WhiteSmoke;
            }
            else if (capacity < 1024d)
            {
                processorPanel.BackColor = System.Drawing.Color.Red;
                processorValueLabel.ForeColor = System.Drawing.Color.WhiteSmoke;
            }
            else if (capacity < 2048d)
            {
                processorPanel.BackColor = System.Drawing.Color.FromArgb(250, 250, 0);
                processorValueLabel.ForeColor = System.Drawing.Color.Black;
            }
            else if (capacity < 5120d)
            {
                processorPanel.BackColor = System.Drawing.Color.YellowGreen;
                processorValueLabel.ForeColor = System.Drawing.Color.WhiteSmoke;
            }
            else
            {
                processorPanel.BackColor = System.Drawing.Color.Green;
                processorValueLabel.ForeColor = System.Drawing.Color.WhiteSmoke;
            }
        }

        /// <summary>
        /// Rates memory in whole megabytes: red below 512, yellow below 768, and green otherwise.
        /// </summary>
        private void ShowMemoryRating(ulong memoryBytes)
        {
            // The ulong division gives whole megabytes before conversion to double; for example,
            // 4294967296 / 1048576 is 4096, which is green.
            double megabytes = memoryBytes / 1048576ul;
            memoryValueLabel.Text = System.Math.Round(megabytes, 1) + ResourceStrings.StringTable.GetString(217512);
            // Zero bytes replaces the text with a placeholder. The colour checks below still run,
            // and 0 is below 512, so the panel is red.
            if (memoryBytes == 0ul)
            {
                memoryValueLabel.Text = ResourceStrings.StringTable.GetString(70818);
            }

            if (megabytes < 512d)
            {
                memoryPanel.BackColor = System.Drawing.Color.Red;
                memoryValueLabel.ForeColor = System.Drawing.Color.WhiteSmoke;
            }
            else if (megabytes < 768d)
            {
                memoryPanel.BackColor = System.Drawing.Color.FromArgb(250, 250, 0);
                memoryValueLabel.ForeColor = System.Drawing.Color.Black;
            }
            else
            {
                memoryPanel.BackColor = System.Drawing.Color.Green;
                memoryValueLabel.ForeColor = System.Drawing.Color.WhiteSmoke;
            }
        }

        /// <summary>
        /// Final step of a test run, called on the UI thread with kilobits per second. It
        /// re-enables the button, hides and resets the gauge, and grades the result.
        /// </summary>
        private void ShowThroughput(double kilobits)
        {
            Diagnostics3.LogWriter.Write(ResourceStrings.StringTable.GetString(217522) + System.Math.Round(kilobits, 1) + ResourceStrings.StringTable.GetString(217548));
            // Stored before grading, so CurrentSpeed matches what is displayed, including 0 after
            // a failure.
            currentSpeed = kilobits;
            speedTestButton.Enabled = true;
            speedProgress.Visible = false;
            // Resetting the gauge to 0 lets the next run start from an empty bar.
            speedProgress.SetValue(0);
            // Bands: 0 is red, below 1250 yellow, below 2000 yellow-green, below 2750 green, and
            // anything higher green with a different label.
            if (currentSpeed == 0d)
            {
                speedValueLabel.Text = ResourceStrings.StringTable.GetString(70818);
                speedPanel.BackColor = System.Drawing.Color.Red;
                speedValueLabel.ForeColor = System.Drawing.Color.WhiteSmoke;
            }
            else if (currentSpeed < 1250d)
            {
                speedValueLabel.Text = ResourceStrings.StringTable.GetString(31462);
                speedPanel.BackColor = System.Drawing.Color.FromArgb(250, 250, 0);
                speedValueLabel.ForeColor = System.Drawing.Color.Black;
            }
            else if (currentSpeed < 2000d)
            {
                speedValueLabel.Text = ResourceStrings.StringTable.GetString(31446);
                speedPanel.BackColor = System.Drawing.Color.YellowGreen;
                speedValueLabel.ForeColor = System.Drawing.Color.WhiteSmoke;
            }
            else if (currentSpeed < 2750d)
            {
                speedValueLabel.Text = ResourceStrings.StringTable.GetString(31434);
                speedPanel.BackColor = System.Drawing.Color.Green;
                speedValueLabel.ForeColor = System.Drawing.Color.WhiteSmoke;
            }
            else
            {
                speedValueLabel.Text = ResourceStrings.StringTable.GetString(31424);
                speedPanel.BackColor = System.Drawing.Color.Green;
                speedValueLabel.ForeColor = System.Drawing.Color.WhiteSmoke;
            }
        }

        /// <summary>
        /// Starts a benchmark run on a background thread unless one is already running. The button
        /// is disabled right away.
        /// </summary>
        private void OnBenchmarkClick(object sender, System.EventArgs args)
        {
            benchmarkButton.Enabled = false;
            // The lock makes the running-text check and the label update below one step, so two
            // clicks cannot both start a worker.
            object lockObject = syncRoot;
            System.Threading.Monitor.Enter(lockObject);
            try
            {
                // The label text doubles as the running flag. It is set below before the worker
                // starts and replaced by ShowBenchmarkResult when the result arrives.
                if (benchmarkValueLabel.Text == ResourceStrings.StringTable.GetString(217562))
                {
                    return;
                }

                benchmarkValueLabel.Text = ResourceStrings.StringTable.GetString(217562);
                benchmarkValueLabel.ForeColor = System.Drawing.Color.Black;
                benchmarkPanel.BackColor = System.Drawing.Color.Silver;
                // A background thread, so a run still in progress does not keep the process alive
                // at exit.
                System.Threading.Thread worker = new System.Threading.Thread(RunBenchmark);
                worker.IsBackground = true;
                worker.Start();
            }
            finally
            {
                System.Threading.Monitor.Exit(lockObject);
            }
        }

        /// <summary>
        /// Runs on the worker thread and reports only through BeginInvoke, never by touching
        /// controls directly.
        /// </summary>
        private void RunBenchmark()
        {
            double seconds;
            try
            {
                Diagnostics3.LogWriter.Write(ResourceStrings.StringTable.GetString(217586));
                seconds = new ConversionBenchmark().MeasureConversionSeconds();
                BeginInvoke(new SpeedReportHandler(ShowBenchmarkResult), new object[] { seconds });
            }
            catch (System.Exception ex)
            {
                Diagnostics3.LogWriter.Write(ResourceStrings.StringTable.GetString(213722) + ex);
                // A failure is reported as -1 seconds. ShowBenchmarkResult then shows the error
                // state and leaves the stored score unchanged.
                BeginInvoke(new SpeedReportHandler(ShowBenchmarkResult), new object[] { -1 });
            }
        }

        /// <summary>
        /// A new measurement is saved and shown; a failed one leaves the stored score, which is
        /// shown with the error state.
        /// </summary>
        private void ShowBenchmarkResult(double seconds)
        {
            // The time is rounded to whole seconds, and that is the value saved and graded; for
            // example, 7.6 becomes 8.
            int measured = (int)System.Math.Round(seconds, 0);
            int storedScore = SettingsStore.BenchmarkScore;
            Options2.MetadataContainer storedLevel = SettingsStore.GetLevelForScore(storedScore);
            Options2.MetadataContainer measuredLevel = SettingsStore.GetLevelForSeconds(measured);
            Diagnostics3.LogWriter.Write(string.Concat(new object[] { ResourceStrings.StringTable.GetString(217618), storedScore, ResourceStrings.StringTable.GetString(70542), SettingsStore.GetLevelText(storedLevel), ResourceStrings.StringTable.GetString(217642), (int)storedLevel, ResourceStrings.StringTable.GetString(16840) }));
            Diagnostics3.LogWriter.Write(string.Concat(new object[] { ResourceStrings.StringTable.GetString(217654), seconds.ToString(ResourceStrings.StringTable.GetString(217678)), ResourceStrings.StringTable.GetString(217686), SettingsStore.GetLevelText(measuredLevel), ResourceStrings.StringTable.GetString(217704), (int)SettingsStore.GetLevelScore(measuredLevel), ResourceStrings.StringTable.GetString(217714) }));
            // Only a positive time replaces the stored score. A value of 0.4 still passes and
            // saves 0, which the next check shows as the empty placeholder.
            if (seconds > 0d)
            {
                SettingsStore.SetValue<int>(ResourceStrings.StringTable.GetString(12332), ResourceStrings.StringTable.GetString(31494), measured);
                storedScore = measured;
                storedLevel = measuredLevel;
            }

            // A score of 0 means nothing is stored, so the neutral silver placeholder from
            // InitializeComponent is shown.
            if (storedScore == 0)
            {
                benchmarkValueLabel.Text = ResourceStrings.StringTable.GetString(1622);
                benchmarkValueLabel.ForeColor = System.Drawing.Color.Black;
                benchmarkPanel.BackColor = System.Drawing.Color.Silver;
            }
            else if (storedScore < 0 || measured < 0)
            {
                // A negative stored score or a failed run (measured -1) shows the red error text.
                benchmarkValueLabel.Text = ResourceStrings.StringTable.GetString(32746);
                benchmarkValueLabel.ForeColor = System.Drawing.Color.WhiteSmoke;
                benchmarkPanel.BackColor = System.Drawing.Color.Red;
            }
            else
            {
                ShowBenchmarkLevel(storedLevel);
            }

            benchmarkButton.Enabled = true;
        }

        /// <summary>
        /// Sets the level's text, then colours the panel: Unknown is yellow, Basic yellow-green,
        /// and Standard, High and Top green. Any other value changes the text only.
        /// </summary>
        private void ShowBenchmarkLevel(Options2.MetadataContainer level)
        {
            benchmarkValueLabel.Text = SettingsStore.GetLevelText(level);
            switch (level)
            {
                case Options2.MetadataContainer.Unknown:
                    benchmarkValueLabel.ForeColor = System.Drawing.Color.Black;
                    benchmarkPanel.BackColor = System.Drawing.Color.FromArgb(250, 250, 0);
                    break;
                case Options2.MetadataContainer.Basic:
                    benchmarkValueLabel.ForeColor = System.Drawing.Color.WhiteSmoke;
                    benchmarkPanel.BackColor = System.Drawing.Color.YellowGreen;
                    break;
                case Options2.MetadataContainer.Standard:
                case Options2.MetadataContainer.High:
                case Options2.MetadataContainer.Top:
                    benchmarkValueLabel.ForeColor = System.Drawing.Color.WhiteSmoke;
                    benchmarkPanel.BackColor = System.Drawing.Color.Green;
                    break;
            }
        }

        /// <summary>
        /// Resets the per-run state and starts the first download part. That part starts the
        /// second, which starts the third, each once a third of its own data has arrived.
        /// </summary>
        private void StartSpeedTest(object sender, System.EventArgs args)
        {
            Diagnostics3.LogWriter.Write(ResourceStrings.StringTable.GetString(217788));
            // A fresh table means results from an earlier run cannot count toward this run's three
            // entries.
            transferResults = new System.Collections.Hashtable();
            bytesReceived = 0L;
            speedTestButton.Enabled = false;
            speedValueLabel.Text = ResourceStrings.StringTable.GetString(217562);
            speedValueLabel.ForeColor = System.Drawing.Color.Black;
            speedPanel.BackColor = System.Drawing.Color.Silver;
            System.Threading.Thread worker = new System.Threading.Thread(DownloadFirstPart);
            worker.IsBackground = true;
            worker.Start();
            // Progress posts from the worker are queued through BeginInvoke and run after this
            // handler returns, so the gauge is visible before its first update.
            speedProgress.Visible = true;
        }

        /// <summary>
        /// Milliseconds between AccountFlags.GetStartTime() and now, placed into each part's
        /// download URL.
        /// </summary>
        private long MillisecondsSinceStart
        {
            get
            {
                System.DateTime startTime = AppEnvironment.AccountFlags.GetStartTime();
                return (long)(System.DateTime.Now - startTime).TotalMilliseconds;
            }
        }

        /// <summary>
        /// First of three download parts. Once it has received more than a third of its expected
        /// 1986284 bytes (over 662094), it starts DownloadSecondPart, so the parts overlap in time.
        /// </summary>
        private void DownloadFirstPart()
        {
            bool nextStarted = false;
            try
            {
                // The URL is the base URL, a part-specific resource string, the elapsed
                // milliseconds and a closing resource string.
                string url = string.Concat(new object[] { downloadBaseUrl, ResourceStrings.StringTable.GetString(217844), MillisecondsSinceStart, ResourceStrings.StringTable.GetString(49396) });
                System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
                // Each part uses its own non-keep-alive request with a fresh cookie container.
                request.KeepAlive = false;
                request.UserAgent = AppEnvironment.AccountFlags.GetUserAgent();
                request.CookieContainer = new System.Net.CookieContainer();
                long received = 0L;
                System.DateTime started = System.DateTime.MinValue;
                using (System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)request.GetResponse())
                {
                    // Expected size of this part, used only to decide when to start the next part.
                    long expected = 1986284L;
                    using (System.IO.Stream stream = response.GetResponseStream())
                    {
                        byte[] buffer = new byte[32000];
                        // Reading stops when the stream ends or the control's handle is gone, so a
                        // closed control ends the transfer.
                        while (IsHandleCreated)
                        {
                            int read = stream.Read(buffer, 0, buffer.Length);
                            if (read == 0)
                            {
                                break;
                            }

                            // The clock starts at the first non-empty read, not when the request
                            // is sent. Only this part also sets transferStart, which anchors the
                            // overall speed.
                            if (received == 0L && read > 0)
                            {
                                started = System.DateTime.Now;
                                transferStart = started;
                            }

                            received += read;
                            // The nextStarted flag lets the next part start only once, even though
                            // later reads stay above the threshold.
                            if (!nextStarted && received > expected / 3L)
                            {
                                nextStarted = true;
                                System.Threading.Thread next = new System.Threading.Thread(DownloadSecondPart);
                                next.IsBackground = true;
                                next.Start();
                            }

                            if (IsHandleCreated)
                            {
                                // Each chunk size is posted so OnTransferProgress can add it to
                                // the shared total on the UI thread.
                                BeginInvoke(new ProgressHandler(OnTransferProgress), new object[] { read });
                            }
                        }
                    }
                }

                System.DateTime finished = System.DateTime.Now;
                // Posts this part's byte count and read time as one of the three entries
                // OnTransferDone waits for.
                if (IsHandleCreated)
                {
                    BeginInvoke(new TransferDoneHandler(OnTransferDone), new object[]
                    {
                        received,
                        (finished - started).TotalSeconds
                    });
                }
            }
            catch (System.Exception ex)
            {
                // A WebException with one specific message, when the base URL contains a given
                // substring, is handled by rewriting the URL instead of failing. Any other error
                // ends the test with speed 0.
                if (ex is System.Net.WebException && ex.Message == ResourceStrings.StringTable.GetString(217914) && downloadBaseUrl.IndexOf(ResourceStrings.StringTable.GetString(217994)) != -1)
                {
                    Diagnostics3.LogWriter.Write(ResourceStrings.StringTable.GetString(218006) + downloadBaseUrl + ResourceStrings.StringTable.GetString(218098));
                    downloadBaseUrl = downloadBaseUrl.Replace(ResourceStrings.StringTable.GetString(217994), ResourceStrings.StringTable.GetString(218156));
                    // The retry calls this method again with the rewritten downloadBaseUrl and its
                    // own new nextStarted flag. Later parts also use the rewritten field.
                    DownloadFirstPart();
                }
                else
                {
                    Diagnostics3.LogWriter.Write(ResourceStrings.StringTable.GetString(218168) + ex.Message);
                    if (IsHandleCreated)
                    {
                        BeginInvoke(new ThroughputHandler(ShowThroughput), new object[] { 0d });
                    }
                }
            }
        }

        /// <summary>
        /// An error here is reported as speed 0, as in the first part; without this part's result
        /// OnTransferDone does not reach three entries.
        /// </summary>
        private void DownloadSecondPart()
        {
            // The response is kept outside the using block so the finally block can close it even
            // when an exception skips the end of the using.
            System.Net.HttpWebResponse response = null;
            bool nextStarted = false;
            try
            {
                try
                {
                    string url = string.Concat(new object[] { downloadBaseUrl, ResourceStrings.StringTable.GetString(218242), MillisecondsSinceStart, ResourceStrings.StringTable.GetString(49396) });
                    System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
                    request.KeepAlive = false;
                    request.UserAgent = AppEnvironment.AccountFlags.GetUserAgent();
                    request.CookieContainer = new System.Net.CookieContainer();
                    long received = 0L;
                    System.DateTime started = System.DateTime.MinValue;
                    using (response = (System.Net.HttpWebResponse)request.GetResponse())
                    {
                        // More than a third of 1118012 bytes (over 372670) starts the third part.
                        long expected = 1118012L;
                        using (System.IO.Stream stream = response.GetResponseStream())
                        {
                            byte[] buffer = new byte[32000];
                            while (IsHandleCreated)
                            {
                                int read = stream.Read(buffer, 0, buffer.Length);
                                if (read == 0)
                                {
                                    break;
                                }

                                if (received == 0L && read > 0)
                                {
                                    started = System.DateTime.Now;
                                }

                                received += read;
                                // Same one-time trigger as in the first part, but it starts
                                // DownloadThirdPart.
                                if (!nextStarted && received > expected / 3L)
                                {
                                    nextStarted = true;
                                    System.Threading.Thread next = new System.Threading.Thread(DownloadThirdPart);
                                    next.IsBackground = true;
                                    next.Start();
                                }

                                if (IsHandleCreated)
                                {
                                    BeginInvoke(new ProgressHandler(OnTransferProgress), new object[] { read });
                                }
                            }
                        }
                    }

                    System.DateTime finished = System.DateTime.Now;
                    if (IsHandleCreated)
                    {
                        BeginInvoke(new TransferDoneHandler(OnTransferDone), new object[]
                        {
                            received,
                            (finished - started).TotalSeconds
                        });
                    }
                }
                catch
                {
                    if (IsHandleCreated)
                    {
                        BeginInvoke(new ThroughputHandler(ShowThroughput), new object[] { 0d });
                    }
                }
            }
            finally
            {
                if (response != null)
                {
                    response.Close();
                }
            }
        }

        /// <summary>
        /// The last part in the chain and starts no further part. Its errors are reported as speed
        /// 0, as in the second part.
        /// </summary>
        private void DownloadThirdPart()
        {
            // Reads its response to the end with no size trigger and posts the third result. Its
            // bytes are the remainder of the 3349684 bytes that OnTransferProgress expects, which
            // is 245388.
            System.Net.HttpWebResponse response = null;
            try
            {
                try
                {
                    string url = string.Concat(new object[] { downloadBaseUrl, ResourceStrings.StringTable.GetString(218308), MillisecondsSinceStart, ResourceStrings.StringTable.GetString(49396) });
                    System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
                    request.KeepAlive = false;
                    request.UserAgent = AppEnvironment.AccountFlags.GetUserAgent();
                    request.CookieContainer = new System.Net.CookieContainer();
                    long received = 0L;
                    System.DateTime started = System.DateTime.MinValue;
                    using (response = (System.Net.HttpWebResponse)request.GetResponse())
                    {
                        using (System.IO.Stream stream = response.GetResponseStream())
                        {
                            byte[] buffer = new byte[32000];
                            while (IsHandleCreated)
                            {
                                int read = stream.Read(buffer, 0, buffer.Length);
                                if (read == 0)
                                {
                                    break;
                                }

                                if (received == 0L && read > 0)
                                {
                                    started = System.DateTime.Now;
                                }

                                received += read;
                                if (IsHandleCreated)
                                {
                                    BeginInvoke(new ProgressHandler(OnTransferProgress), new object[] { read });
                                }
                            }
                        }
                    }

                    System.DateTime finished = System.DateTime.Now;
                    // The response is closed here once reading ends, and the finally block closes
                    // it again if it is still set.
                    response.Close();
                    if (IsHandleCreated)
                    {
                        BeginInvoke(new TransferDoneHandler(OnTransferDone), new object[]
                        {
                            received,
                            (finished - started).TotalSeconds
                        });
                    }
                }
                catch
                {
                    if (IsHandleCreated)
                    {
                        BeginInvoke(new ThroughputHandler(ShowThroughput), new object[] { 0d });
                    }
                }
            }
            finally
            {
                if (response != null)
                {
                    response.Close();
                }
            }
        }

        /// <summary>
        /// Collects part results on the UI thread. Once three are present, it computes the speed
        /// from the summed bytes and the time since transferStart.
        /// </summary>
        private void OnTransferDone(long bytes, double seconds)
        {
            try
            {
                // The key is the part's byte count and the value is its seconds. The per-part
                // seconds are stored but not used in the speed calculation.
                transferResults[bytes] = seconds;
                // The speed is computed only when the third entry arrives. If a part fails,
                // ShowThroughput(0) is posted instead and this count is not reached.
                if (transferResults.Count == 3)
                {
                    System.DateTime now = System.DateTime.Now;
                    long total = 0L;
                    double elapsed, bytesPerSecond, kilobits;
                    foreach (long part in transferResults.Keys)
                    {
                        total += part;
                    }
                    // Elapsed time runs from the first part's first read to the arrival of the
                    // last result, so it covers the overlapping downloads.
                    elapsed = (now - transferStart).TotalSeconds;
                    bytesPerSecond = total / elapsed;
                    // Bytes per second times 8 divided by 1000 gives kilobits per second. For
                    // example, 3349684 bytes in 10 s is 334968.4 B/s, or about 2679.7 kbit/s,
                    // which grades green.
                    kilobits = bytesPerSecond * 8d / 1000d;
                    ShowThroughput(kilobits);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds each posted chunk to the running total and moves the gauge. It logs when the
        /// percentage changes to a multiple of 25.
        /// </summary>
        private void OnTransferProgress(int progress)
        {
            try
            {
                // All three parts post here, so the total covers the whole test, not one download.
                bytesReceived += progress;
                // Sum of the three parts' expected sizes: 1986284 + 1118012 + 245388.
                long expectedTotal = 3349684L;
                // The gauge value is the received fraction of the total times the gauge maximum
                // (100); for example, 1674842 bytes gives 50.
                speedProgress.SetValue((int)((double)bytesReceived / (double)expectedTotal * speedProgress.GetMaximum()));
                if (lastProgressValue != speedProgress.GetValue())
                {
                    lastProgressValue = speedProgress.GetValue();
                    int percent = (int)(100d * ((double)speedProgress.GetValue() / (double)speedProgress.GetMaximum()));
                    // Logs only when the new percentage is 25, 50, 75 or 100. The
                    // lastProgressValue check above keeps repeated equal values from logging
                    // twice.
                    if (percent % 25 == 0)
                    {
                        Diagnostics3.LogWriter.Write(ResourceStrings.StringTable.GetString(218374) + percent + ResourceStrings.StringTable.GetString(12644));
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Disposes the components container when disposing is true, then the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a two-column, four-row table. Speed sits at column 0 row 0 spanning two rows,
        /// update at column 1 row 0, benchmark at column 0 row 2, hardware at column 0 row 3, and
        /// security at column 1 row 1 spanning three rows. It also wires the click and
        /// CheckedChanged handlers and creates the speed gauge hidden, ranging from 0 to 100.
        /// </summary>
        private void InitializeComponent()
        {
            layoutTable = new System.Windows.Forms.TableLayoutPanel();
            speedGroup = new System.Windows.Forms.GroupBox();
            speedTestButton = new System.Windows.Forms.Button();
            speedDescriptionLabel = new System.Windows.Forms.Label();
            speedCaptionLabel = new System.Windows.Forms.Label();
            speedPanel = new System.Windows.Forms.Panel();
            speedValueLabel = new System.Windows.Forms.Label();
            speedProgress = new ProgressGauge();
            updateGroup = new System.Windows.Forms.GroupBox();
            checkUpdateButton = new System.Windows.Forms.Button();
            autoCheckBox = new System.Windows.Forms.CheckBox();
            hardwareGroup = new System.Windows.Forms.GroupBox();
            memoryPanel = new System.Windows.Forms.Panel();
            memoryValueLabel = new System.Windows.Forms.Label();
            hardwareDescriptionLabel = new System.Windows.Forms.Label();
            processorPanel = new System.Windows.Forms.Panel();
            processorValueLabel = new System.Windows.Forms.Label();
            memoryCaptionLabel = new System.Windows.Forms.Label();
            processorCaptionLabel = new System.Windows.Forms.Label();
            benchmarkGroup = new System.Windows.Forms.GroupBox();
            benchmarkPanel = new System.Windows.Forms.Panel();
            benchmarkValueLabel = new System.Windows.Forms.Label();
            benchmarkButton = new System.Windows.Forms.Button();
            benchmarkDescriptionLabel = new System.Windows.Forms.Label();
            benchmarkCaptionLabel = new System.Windows.Forms.Label();
            securityGroup = new System.Windows.Forms.GroupBox();
            securityRefreshButton = new System.Windows.Forms.Button();
            antivirusCaptionLabel = new System.Windows.Forms.Label();
            antivirusTextBox = new System.Windows.Forms.TextBox();
            systemInfoLabel = new System.Windows.Forms.Label();
            securityDescriptionLabel = new System.Windows.Forms.Label();
            firewallCaptionLabel = new System.Windows.Forms.Label();
            firewallTextBox = new System.Windows.Forms.TextBox();
            layoutTable.SuspendLayout();
            speedGroup.SuspendLayout();
            speedPanel.SuspendLayout();
            updateGroup.SuspendLayout();
            hardwareGroup.SuspendLayout();
            memoryPanel.SuspendLayout();
            processorPanel.SuspendLayout();
            benchmarkGroup.SuspendLayout();
            benchmarkPanel.SuspendLayout();
            securityGroup.SuspendLayout();
            this.SuspendLayout();
            layoutTable.ColumnCount = 2;
            layoutTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50f));
            layoutTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50f));
            layoutTable.Controls.Add(speedGroup, 0, 0);
            layoutTable.Controls.Add(updateGroup, 1, 0);
            layoutTable.Controls.Add(hardwareGroup, 0, 3);
            layoutTable.Controls.Add(benchmarkGroup, 0, 2);
            layoutTable.Controls.Add(securityGroup, 1, 1);
            layoutTable.Dock = System.Windows.Forms.DockStyle.Fill;
            layoutTable.Location = new System.Drawing.Point(0, 0);
            layoutTable.Name = ResourceStrings.StringTable.GetString(218438);
            layoutTable.Padding = new System.Windows.Forms.Padding(4);
            layoutTable.RowCount = 4;
            layoutTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            layoutTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            layoutTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            layoutTable.RowStyles.Add(new System.Windows.Forms.RowStyle());
            layoutTable.Size = new System.Drawing.Size(568, 311);
            layoutTable.TabIndex = 6;
            speedGroup.Controls.Add(speedTestButton);
            speedGroup.Controls.Add(speedDescriptionLabel);
            speedGroup.Controls.Add(speedCaptionLabel);
            speedGroup.Controls.Add(speedPanel);
            speedGroup.Controls.Add(speedProgress);
            speedGroup.Dock = System.Windows.Forms.DockStyle.Fill;
            speedGroup.Font = new System.Drawing.Font(ResourceStrings.StringTable.GetString(53328), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            speedGroup.Location = new System.Drawing.Point(7, 7);
            speedGroup.Name = ResourceStrings.StringTable.GetString(218486);
            layoutTable.SetRowSpan(speedGroup, 2);
            speedGroup.Size = new System.Drawing.Size(274, 91);
            speedGroup.TabIndex = 0;
            speedGroup.TabStop = false;
            speedGroup.Text = ResourceStrings.StringTable.GetString(218520);
            speedTestButton.Font = new System.Drawing.Font(ResourceStrings.StringTable.GetString(53328), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            speedTestButton.Location = new System.Drawing.Point(126, 53);
            speedTestButton.Name = ResourceStrings.StringTable.GetString(218538);
            speedTestButton.Size = new System.Drawing.Size(56, 20);
            speedTestButton.TabIndex = 0;
            speedTestButton.Text = ResourceStrings.StringTable.GetString(106182);
            speedTestButton.Click += new System.EventHandler(StartSpeedTest);
            speedDescriptionLabel.BackColor = System.Drawing.Color.Transparent;
            speedDescriptionLabel.Font = new System.Drawing.Font(ResourceStrings.StringTable.GetString(53328), 6.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            speedDescriptionLabel.Location = new System.Drawing.Point(18, 24);
            speedDescriptionLabel.Name = ResourceStrings.StringTable.GetString(218580);
            speedDescriptionLabel.Size = new System.Drawing.Size(240, 24);
            speedDescriptionLabel.TabIndex = 40;
            speedDescriptionLabel.Text = ResourceStrings.StringTable.GetString(218618);
            speedCaptionLabel.BackColor = System.Drawing.Color.Transparent;
            speedCaptionLabel.Location = new System.Drawing.Point(18, 53);
            speedCaptionLabel.Name = ResourceStrings.StringTable.GetString(218780);
            speedCaptionLabel.Size = new System.Drawing.Size(104, 20);
            speedCaptionLabel.TabIndex = 29;
            speedCaptionLabel.Text = ResourceStrings.StringTable.GetString(218824);
            speedCaptionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            speedPanel.BackColor = System.Drawing.Color.Silver;
            speedPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            speedPanel.Controls.Add(speedValueLabel);
            speedPanel.Location = new System.Drawing.Point(194, 53);
            speedPanel.Name = ResourceStrings.StringTable.GetString(218860);
            speedPanel.Size = new System.Drawing.Size(60, 20);
            speedPanel.TabIndex = 38;
            speedValueLabel.BackColor = System.Drawing.Color.Transparent;
            speedValueLabel.Font = new System.Drawing.Font(ResourceStrings.StringTable.GetString(53328), 6.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            speedValueLabel.ForeColor = System.Drawing.Color.Black;
            speedValueLabel.Location = new System.Drawing.Point(0, 2);
            speedValueLabel.Name = ResourceStrings.StringTable.GetString(218892);
            speedValueLabel.Size = new System.Drawing.Size(56, 20);
            speedValueLabel.TabIndex = 0;
            speedValueLabel.Text = ResourceStrings.StringTable.GetString(1622);
            speedValueLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            speedProgress.Location = new System.Drawing.Point(194, 77);
            speedProgress.SetMaximum(100);
            speedProgress.SetMinimum(0);
            speedProgress.Name = ResourceStrings.StringTable.GetString(218924);
            speedProgress.SetBarColor(System.Drawing.Color.Blue);
            speedProgress.Size = new System.Drawing.Size(60, 8);
            speedProgress.TabIndex = 40;
            speedProgress.TabStop = false;
            speedProgress.SetValue(0);
            speedProgress.Visible = false;
            updateGroup.Controls.Add(checkUpdateButton);
            updateGroup.Controls.Add(autoCheckBox);
            updateGroup.Dock = System.Windows.Forms.DockStyle.Fill;
            updateGroup.Font = new System.Drawing.Font(ResourceStrings.StringTable.GetString(53328), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            updateGroup.Location = new System.Drawing.Point(287, 7);
            updateGroup.Name = ResourceStrings.StringTable.GetString(218968);
            updateGroup.Size = new System.Drawing.Size(274, 64);
            updateGroup.TabIndex = 2;
            updateGroup.TabStop = false;
            updateGroup.Text = ResourceStrings.StringTable.GetString(219016);
            checkUpdateButton.Font = new System.Drawing.Font(ResourceStrings.StringTable.GetString(53328), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            checkUpdateButton.Location = new System.Drawing.Point(176, 24);
            checkUpdateButton.Name = ResourceStrings.StringTable.GetString(219084);
            checkUpdateButton.Size = new System.Drawing.Size(72, 22);
            checkUpdateButton.TabIndex = 1;
            checkUpdateButton.Text = ResourceStrings.StringTable.GetString(219128);
            checkUpdateButton.Click += new System.EventHandler(OnCheckUpdateClick);
            autoCheckBox.Checked = true;
            autoCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            autoCheckBox.Font = new System.Drawing.Font(ResourceStrings.StringTable.GetString(53328), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            autoCheckBox.Location = new System.Drawing.Point(24, 24);
            autoCheckBox.Name = ResourceStrings.StringTable.GetString(219150);
            autoCheckBox.Size = new System.Drawing.Size(128, 24);
            autoCheckBox.TabIndex = 0;
            autoCheckBox.Text = ResourceStrings.StringTable.GetString(219190);
            autoCheckBox.CheckedChanged += new System.EventHandler(OnAutoCheckChanged);
            hardwareGroup.Controls.Add(memoryPanel);
            hardwareGroup.Controls.Add(hardwareDescriptionLabel);
            hardwareGroup.Controls.Add(processorPanel);
            hardwareGroup.Controls.Add(memoryCaptionLabel);
            hardwareGroup.Controls.Add(processorCaptionLabel);
            hardwareGroup.Dock = System.Windows.Forms.DockStyle.Fill;
            hardwareGroup.Font = new System.Drawing.Font(ResourceStrings.StringTable.GetString(53328), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            hardwareGroup.Location = new System.Drawing.Point(7, 190);
            hardwareGroup.Name = ResourceStrings.StringTable.GetString(219234);
            hardwareGroup.Size = new System.Drawing.Size(274, 115);
            hardwareGroup.TabIndex = 2;
            hardwareGroup.TabStop = false;
            hardwareGroup.Text = ResourceStrings.StringTable.GetString(219266);
            memoryPanel.BackColor = System.Drawing.Color.Red;
            memoryPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            memoryPanel.Controls.Add(memoryValueLabel);
            memoryPanel.Location = new System.Drawing.Point(192, 75);
            memoryPanel.Name = ResourceStrings.StringTable.GetString(219312);
            memoryPanel.Size = new System.Drawing.Size(60, 20);
            memoryPanel.TabIndex = 43;
            memoryValueLabel.BackColor = System.Drawing.Color.Transparent;
            memoryValueLabel.Font = new System.Drawing.Font(ResourceStrings.StringTable.GetString(53328), 6.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            memoryValueLabel.ForeColor = System.Drawing.Color.WhiteSmoke;
            memoryValueLabel.Location = new System.Drawing.Point(0, 2);
            memoryValueLabel.Name = ResourceStrings.StringTable.GetString(219332);
            memoryValueLabel.Size = new System.Drawing.Size(56, 20);
            memoryValueLabel.TabIndex = 0;
            memoryValueLabel.Text = ResourceStrings.StringTable.GetString(219352);
            memoryValueLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            hardwareDescriptionLabel.BackColor = System.Drawing.Color.Transparent;
            hardwareDescriptionLabel.Font = new System.Drawing.Font(ResourceStrings.StringTable.GetString(53328), 6.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            hardwareDescriptionLabel.Location = new System.Drawing.Point(20, 24);
            hardwareDescriptionLabel.Name = ResourceStrings.StringTable.GetString(219368);
            hardwareDescriptionLabel.Size = new System.Drawing.Size(240, 12);
            hardwareDescriptionLabel.TabIndex = 41;
            hardwareDescriptionLabel.Text = ResourceStrings.StringTable.GetString(219400);
            processorPanel.BackColor = System.Drawing.Color.Green;
            processorPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            processorPanel.Controls.Add(processorValueLabel);
            processorPanel.Location = new System.Drawing.Point(192, 45);
            processorPanel.Name = ResourceStrings.StringTable.GetString(219500);
            processorPanel.Size = new System.Drawing.Size(60, 20);
            processorPanel.TabIndex = 38;
            processorValueLabel.BackColor = System.Drawing.Color.Transparent;
            processorValueLabel.Font = new System.Drawing.Font(ResourceStrings.StringTable.GetString(53328), 6.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            processorValueLabel.ForeColor = System.Drawing.Color.WhiteSmoke;
            processorValueLabel.Location = new System.Drawing.Point(0, 2);
            processorValueLabel.Name = ResourceStrings.StringTable.GetString(219530);
            processorValueLabel.Size = new System.Drawing.Size(56, 20);
            processorValueLabel.TabIndex = 0;
            processorValueLabel.Text = ResourceStrings.StringTable.GetString(219560);
            processorValueLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            memoryCaptionLabel.BackColor = System.Drawing.Color.Transparent;
            memoryCaptionLabel.Location = new System.Drawing.Point(20, 75);
            memoryCaptionLabel.Name = ResourceStrings.StringTable.GetString(219578);
            memoryCaptionLabel.Size = new System.Drawing.Size(136, 20);
            memoryCaptionLabel.TabIndex = 35;
            memoryCaptionLabel.Text = ResourceStrings.StringTable.GetString(219610);
            memoryCaptionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            processorCaptionLabel.BackColor = System.Drawing.Color.Transparent;
            processorCaptionLabel.Location = new System.Drawing.Point(20, 45);
            processorCaptionLabel.Name = ResourceStrings.StringTable.GetString(219652);
            processorCaptionLabel.Size = new System.Drawing.Size(136, 20);
            processorCaptionLabel.TabIndex = 32;
            processorCaptionLabel.Text = ResourceStrings.StringTable.GetString(219692);
            processorCaptionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            benchmarkGroup.Controls.Add(benchmarkPanel);
            benchmarkGroup.Controls.Add(benchmarkButton);
            benchmarkGroup.Controls.Add(benchmarkDescriptionLabel);
            benchmarkGroup.Controls.Add(benchmarkCaptionLabel);
            benchmarkGroup.Dock = System.Windows.Forms.DockStyle.Fill;
            benchmarkGroup.Font = new System.Drawing.Font(ResourceStrings.StringTable.GetString(53328), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            benchmarkGroup.Location = new System.Drawing.Point(7, 104);
            benchmarkGroup.Name = ResourceStrings.StringTable.GetString(219736);
            benchmarkGroup.Size = new System.Drawing.Size(274, 80);
            benchmarkGroup.TabIndex = 1;
            benchmarkGroup.TabStop = false;
            benchmarkGroup.Text = ResourceStrings.StringTable.GetString(219778);
            benchmarkPanel.BackColor = System.Drawing.Color.Silver;
            benchmarkPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            benchmarkPanel.Controls.Add(benchmarkValueLabel);
            benchmarkPanel.Location = new System.Drawing.Point(192, 44);
            benchmarkPanel.Name = ResourceStrings.StringTable.GetString(219830);
            benchmarkPanel.Size = new System.Drawing.Size(60, 20);
            benchmarkPanel.TabIndex = 43;
            benchmarkValueLabel.BackColor = System.Drawing.Color.Transparent;
            benchmarkValueLabel.Font = new System.Drawing.Font(ResourceStrings.StringTable.GetString(53328), 6.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            benchmarkValueLabel.ForeColor = System.Drawing.Color.Black;
            benchmarkValueLabel.Location = new System.Drawing.Point(0, 2);
            benchmarkValueLabel.Name = ResourceStrings.StringTable.GetString(219850);
            benchmarkValueLabel.Size = new System.Drawing.Size(56, 20);
            benchmarkValueLabel.TabIndex = 0;
            benchmarkValueLabel.Text = ResourceStrings.StringTable.GetString(1622);
            benchmarkValueLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            benchmarkButton.Font = new System.Drawing.Font(ResourceStrings.StringTable.GetString(53328), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            benchmarkButton.Location = new System.Drawing.Point(126, 44);
            benchmarkButton.Name = ResourceStrings.StringTable.GetString(219870);
            benchmarkButton.Size = new System.Drawing.Size(56, 20);
            benchmarkButton.TabIndex = 0;
            benchmarkButton.Text = ResourceStrings.StringTable.GetString(106182);
            benchmarkButton.Click += new System.EventHandler(OnBenchmarkClick);
            benchmarkDescriptionLabel.BackColor = System.Drawing.Color.Transparent;
            benchmarkDescriptionLabel.Font = new System.Drawing.Font(ResourceStrings.StringTable.GetString(53328), 6.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            benchmarkDescriptionLabel.Location = new System.Drawing.Point(18, 24);
            benchmarkDescriptionLabel.Name = ResourceStrings.StringTable.GetString(219900);
            benchmarkDescriptionLabel.Size = new System.Drawing.Size(240, 13);
            benchmarkDescriptionLabel.TabIndex = 40;
            benchmarkDescriptionLabel.Text = ResourceStrings.StringTable.GetString(219950);
            benchmarkCaptionLabel.BackColor = System.Drawing.Color.Transparent;
            benchmarkCaptionLabel.Location = new System.Drawing.Point(18, 44);
            benchmarkCaptionLabel.Name = ResourceStrings.StringTable.GetString(220052);
            benchmarkCaptionLabel.Size = new System.Drawing.Size(104, 20);
            benchmarkCaptionLabel.TabIndex = 29;
            benchmarkCaptionLabel.Text = ResourceStrings.StringTable.GetString(220094);
            benchmarkCaptionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            securityGroup.Controls.Add(securityRefreshButton);
            securityGroup.Controls.Add(antivirusCaptionLabel);
            securityGroup.Controls.Add(antivirusTextBox);
            securityGroup.Controls.Add(systemInfoLabel);
            securityGroup.Controls.Add(securityDescriptionLabel);
            securityGroup.Controls.Add(firewallCaptionLabel);
            securityGroup.Controls.Add(firewallTextBox);
            securityGroup.Dock = System.Windows.Forms.DockStyle.Fill;
            securityGroup.Font = new System.Drawing.Font(ResourceStrings.StringTable.GetString(53328), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            securityGroup.Location = new System.Drawing.Point(287, 77);
            securityGroup.Name = ResourceStrings.StringTable.GetString(220128);
            layoutTable.SetRowSpan(securityGroup, 3);
            securityGroup.Size = new System.Drawing.Size(274, 228);
            securityGroup.TabIndex = 3;
            securityGroup.TabStop = false;
            securityGroup.Text = ResourceStrings.StringTable.GetString(220184);
            securityRefreshButton.Font = new System.Drawing.Font(ResourceStrings.StringTable.GetString(53328), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            securityRefreshButton.Location = new System.Drawing.Point(192, 152);
            securityRefreshButton.Name = ResourceStrings.StringTable.GetString(220246);
            securityRefreshButton.Size = new System.Drawing.Size(56, 20);
            securityRefreshButton.TabIndex = 4;
            securityRefreshButton.Text = ResourceStrings.StringTable.GetString(220288);
            securityRefreshButton.Click += new System.EventHandler(RefreshSecurityProducts);
            antivirusCaptionLabel.BackColor = System.Drawing.Color.Transparent;
            antivirusCaptionLabel.Location = new System.Drawing.Point(24, 90);
            antivirusCaptionLabel.Name = ResourceStrings.StringTable.GetString(220306);
            antivirusCaptionLabel.Size = new System.Drawing.Size(132, 20);
            antivirusCaptionLabel.TabIndex = 33;
            antivirusCaptionLabel.Text = ResourceStrings.StringTable.GetString(220354);
            antivirusCaptionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            antivirusTextBox.Location = new System.Drawing.Point(24, 114);
            antivirusTextBox.Multiline = true;
            antivirusTextBox.Name = ResourceStrings.StringTable.GetString(220394);
            antivirusTextBox.ReadOnly = true;
            antivirusTextBox.Size = new System.Drawing.Size(224, 32);
            antivirusTextBox.TabIndex = 0;
            antivirusTextBox.TabStop = false;
            antivirusTextBox.Text = ResourceStrings.StringTable.GetString(220434);
            systemInfoLabel.BackColor = System.Drawing.Color.Transparent;
            systemInfoLabel.Font = new System.Drawing.Font(ResourceStrings.StringTable.GetString(53328), 6.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            systemInfoLabel.Location = new System.Drawing.Point(24, 75);
            systemInfoLabel.Name = ResourceStrings.StringTable.GetString(220464);
            systemInfoLabel.Size = new System.Drawing.Size(234, 16);
            systemInfoLabel.TabIndex = 45;
            systemInfoLabel.Text = ResourceStrings.StringTable.GetString(220498);
            securityDescriptionLabel.BackColor = System.Drawing.Color.Transparent;
            securityDescriptionLabel.Font = new System.Drawing.Font(ResourceStrings.StringTable.GetString(53328), 6.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            securityDescriptionLabel.Location = new System.Drawing.Point(20, 24);
            securityDescriptionLabel.Name = ResourceStrings.StringTable.GetString(220594);
            securityDescriptionLabel.Size = new System.Drawing.Size(238, 45);
            securityDescriptionLabel.TabIndex = 39;
            securityDescriptionLabel.Text = ResourceStrings.StringTable.GetString(220644);
            firewallCaptionLabel.BackColor = System.Drawing.Color.Transparent;
            firewallCaptionLabel.Location = new System.Drawing.Point(24, 154);
            firewallCaptionLabel.Name = ResourceStrings.StringTable.GetString(220998);
            firewallCaptionLabel.Size = new System.Drawing.Size(132, 20);
            firewallCaptionLabel.TabIndex = 36;
            firewallCaptionLabel.Text = ResourceStrings.StringTable.GetString(221044);
            firewallCaptionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            firewallTextBox.Location = new System.Drawing.Point(24, 178);
            firewallTextBox.Multiline = true;
            firewallTextBox.Name = ResourceStrings.StringTable.GetString(221082);
            firewallTextBox.ReadOnly = true;
            firewallTextBox.Size = new System.Drawing.Size(224, 32);
            firewallTextBox.TabIndex = 1;
            firewallTextBox.TabStop = false;
            firewallTextBox.Text = ResourceStrings.StringTable.GetString(220434);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(layoutTable);
            this.Name = ResourceStrings.StringTable.GetString(221120);
            this.Size = new System.Drawing.Size(568, 311);
            layoutTable.ResumeLayout(false);
            speedGroup.ResumeLayout(false);
            speedPanel.ResumeLayout(false);
            updateGroup.ResumeLayout(false);
            hardwareGroup.ResumeLayout(false);
            memoryPanel.ResumeLayout(false);
            processorPanel.ResumeLayout(false);
            benchmarkGroup.ResumeLayout(false);
            benchmarkPanel.ResumeLayout(false);
            securityGroup.ResumeLayout(false);
            securityGroup.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// These delegates type the BeginInvoke posts from worker threads. The boxed arguments in
        /// each object array must match the parameter types, for example a long for the byte count
        /// in TransferDoneHandler.
        /// </summary>
        private delegate void SpeedReportHandler(double seconds);
        private delegate void ThroughputHandler(double bw);
        private delegate void ProgressHandler(int progress);
        private delegate void UiRefreshHandler();
        private delegate void TransferDoneHandler(long bytes, double seconds);

    }
}
