/*
 * Runs a single-instance tray program that shows whether the "ValnoTo Server" Windows service is
 * stopped or running, and lets the user start or stop it or open a settings program. Main either
 * hands its arguments to an instance that is already running, or registers for messages from later
 * launches, builds the tray and runs a message loop with no visible form. The constructor builds
 * the icons and menu, then starts a background thread that keeps icon index, tooltip and menu text
 * in step with the service. Start and stop requests go to the settings executable with a switch.
 * The brand name is read once and shared by the tooltip, resource names, menu text and executable
 * choice.
 */
using System;
using System.IO;
using System.ServiceProcess;
using System.Collections;
using System.Drawing;
using System.Threading;

namespace WelsaRio
{
	class RenraDex
	{
        /// <summary>
        /// Set once in Main so the static message handler can reach the tray when a later launch
        /// sends "close".
        /// </summary>
        private static RenraDex instance;
        /// <summary>
        /// Written from the UI thread by the constructor and Hide, and from the monitor thread by
        /// monitorServiceState.
        /// </summary>
        private SysTray systemTray;
        private System.Windows.Forms.MenuItem serverMenuItem;
        /// <summary>
        /// Stays null until the first read of brandedProductName, which then fills it for the rest
        /// of the process.
        /// </summary>
        private static string brandedProductNameVal = null ;

        /// <summary>
        /// Main Application Entry Point
        /// </summary>
		[STAThread]
        private static void Main(string[] args)
        {
            // Any startup failure ends the loop through Application.Exit rather than escaping
            // Main.
            try
            {
                // Hand over to an already running instance if there is one
                if (RenraDexSingleInstanceApplication.NotifyExistingInstance(args))
                    return;

                // Another instance is not playing around, proceed
                RenraDexSingleInstanceApplication.Initialize();
                RenraDexSingleInstanceApplication.NewInstanceMessage += new RenraDexSingleInstanceApplication.NewInstanceMessageEventHandler(RenraDexSingleInstanceApplication_NewInstanceMessage);
                instance = new RenraDex();
                // Runs without a main form, so the loop continues until Exit calls
                // Application.Exit; the Form handed to SysTray is never shown.
                System.Windows.Forms.Application.Run();
            }
            catch
            {
                System.Windows.Forms.Application.Exit();
            }
        }

        private static void RenraDexSingleInstanceApplication_NewInstanceMessage(object sender, object message)
        {
            try
            {
                // Only the exact string "close" has an effect; other messages are ignored, and
                // exceptions are swallowed so a bad message cannot end the process.
                if(message.Equals("close"))
                    instance.Hide();
            }
            catch
            {
            }
        }

        internal static void Exit()
        {
            // Application.Exit only stops an active loop, so when the constructor fails inside
            // Main before Run starts, Environment.Exit(0) ends the process instead.
            if(System.Windows.Forms.Application.MessageLoop)
                System.Windows.Forms.Application.Exit();
            else
                Environment.Exit(0);
        }

        internal static void Log(string message)
        {
            try
            {
                // The log sits in a ValnoTo folder under the machine-wide application data folder;
                // if that folder is missing, opening the file throws and the message is silently
                // dropped.
                string fileName = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\ValnoTo\server.log";

                // Append mode with AppendData rights writes only at the end, and
                // FileShare.ReadWrite lets other processes keep the same log open.
                using (FileStream stream = new FileStream(fileName, FileMode.Append, System.Security.AccessControl.FileSystemRights.AppendData, FileShare.ReadWrite, 4096, FileOptions.None))
                using (StreamWriter writer = new StreamWriter(stream, System.Text.Encoding.UTF8))
                {
                    // Each entry is month/day/year, 24-hour time with milliseconds, the tray tag,
                    // the message and a bare "\n" line end.
                    writer.Write(DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss.fff") + " *** RENRADEX SYS TRAY : " + message + "\n");
                }
            }
            catch
            {               
            }
        }

        static string brandedProductName
        {
            get
            {
                if(string.IsNullOrEmpty(brandedProductNameVal))
                {
                    brandedProductNameVal = "RenraDex";

                    try
                    {
                        // When the key does not exist OpenSubKey returns null, key.GetValue then
                        // throws, and the outer catch leaves the default "RenraDex" in place.
                        Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ValnoTo\ValnoTo\CurrentVersion", false);
                        try
                        {
                            string val = key.GetValue("BrandedProduct", null) as string;
                            // A missing, non-string or empty value keeps the default name.
                            if(!string.IsNullOrEmpty(val))
                                brandedProductNameVal = val;
                        }
                        finally
                        {
                            if(key != null)
                                key.Close();
                        }
                    }
                    catch
                    {
                    }
                }
                return brandedProductNameVal;
            }
        }

        internal RenraDex()
        {
            try
            {
                systemTray = new SysTray(new System.Windows.Forms.Form());
                systemTray.EndSession += new EventHandler(systemTray_EndSession);
                // Only the name is shown here; the monitor thread later appends the server version
                // on a second line.
                systemTray.ToolTipText = brandedProductName + " Media Server";
                /* create a list of our icons */
                ArrayList icons = new ArrayList();
                // Resource names follow the brand, e.g. "RenraDex.RenraDexStopped.ico" for the default
                // name; a missing resource fails the constructor and exits.
                using(System.IO.Stream stream =
                                    System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("RenraDex." + brandedProductName + "Stopped.ico"))
                    icons.Add(new Icon (stream));
                // Added second, so index 0 is the stopped icon and index 1 the running icon, which
                // is how the monitor thread sets IconIndex.
                using(System.IO.Stream stream =
                                    System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("RenraDex." + brandedProductName + "Running.ico"))
                    icons.Add(new Icon (stream));

                /* assign our images */
                systemTray.IconImageList = icons;
                // Double-clicking the icon does the same as the bold default menu item: it opens
                // settings.
                systemTray.DoubleClick += new EventHandler(settingsClick);

                System.Windows.Forms.ContextMenu  contextMenu = new System.Windows.Forms.ContextMenu();
                /* add our menu items to the context menu. */

                System.Windows.Forms.MenuItem openSettings = contextMenu.MenuItems.Add("&Open Settings", new EventHandler(settingsClick));
                openSettings.DefaultItem = true;
                // The monitor thread later switches this text between Start and Stop and enables
                // or disables the item.
                serverMenuItem = new System.Windows.Forms.MenuItem ("&Start " + brandedProductName, new EventHandler(startStopServer));
                contextMenu.MenuItems.Add(serverMenuItem);
                contextMenu.MenuItems.Add("-");
                // Hide removes the tray icon and then exits the whole program.
                contextMenu.MenuItems.Add("&Hide", new EventHandler(closeEventHandler));

                systemTray.Menu = contextMenu;

                systemTray.ShowInSysTray = true;

                {
                    // Background, so it cannot keep the process alive once Exit ends the message
                    // loop.
                    Thread monitor = new Thread(new ThreadStart(monitorServiceState));
                    monitor.IsBackground = true;
                    monitor.Priority = System.Threading.ThreadPriority.Lowest;
                    monitor.Start();
                }
            }
            catch(Exception)
            {
                Exit();
            }
        }

        private void monitorServiceState()
        {
            while (true)
            {
                try
                {
                    using (ServiceController sc = new ServiceController("ValnoTo Server"))
                    {
                        sc.Refresh();
                        // Re-enabled on every pass because a failed pass leaves the item disabled.
                        serverMenuItem.Enabled = true;

                        // A missing ValnoToServer.exe in the startup folder, or a FileVersion that
                        // Version cannot parse, throws into the catch below.
                        Version ver = new Version(System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Windows.Forms.Application.StartupPath + "\\ValnoToServer.exe").FileVersion);

                        systemTray.ToolTipText = brandedProductName + " Media Server\r\n" + ver;
                        if (sc.Status == ServiceControllerStatus.Stopped)
                        {
                            systemTray.IconIndex = 0;
                            serverMenuItem.Text = "&Start " + brandedProductName;
                            // WaitForStatus has no timeout here, so the thread blocks until the
                            // service starts; the loop then creates a fresh controller and checks
                            // again.
                            sc.WaitForStatus(ServiceControllerStatus.Running);
                            systemTray.IconIndex = 1;
                            serverMenuItem.Text = "&Stop " + brandedProductName;
                        }
                        else if (sc.Status == ServiceControllerStatus.Running)
                        {
                            systemTray.IconIndex = 1;
                            serverMenuItem.Text = "&Stop " + brandedProductName;
                            sc.WaitForStatus(ServiceControllerStatus.Stopped);
                            systemTray.IconIndex = 0;
                            serverMenuItem.Text = "&Start " + brandedProductName;
                        }
                        else
                        {
                            // Pending states such as StartPending show the stopped icon and are
                            // checked again after 10 seconds.
                            systemTray.IconIndex = 0;
                            Thread.Sleep(10000);
                        }
                    }
                }
                catch
                {
                    // Reached when the service is not installed or cannot be queried: the item is
                    // disabled and the check is retried every 30 seconds.
                    serverMenuItem.Text = "&Start " + brandedProductName;
                    serverMenuItem.Enabled = false;
                    systemTray.IconIndex = 0;
                    Thread.Sleep(30000);
                }
            }
        }

        private void startStopServer(object sender, EventArgs e)
        {
            try
            {
                using (ServiceController sc = new ServiceController("ValnoTo Server"))
                {
                    // The brand "MyMedia" uses MyMediaSettings.exe; any other brand uses
                    // SettingsManager.exe, the same rule as settingsClick.
                    string settingsExe = GlobalCommon.ApplicationDirectory +
                        ((brandedProductName == "MyMedia") ? "MyMediaSettings.exe" : "SettingsManager.exe");
                    // A service in a pending state matches neither branch, so the click does
                    // nothing.
                    if (sc.Status == ServiceControllerStatus.Running)
                    {
                        Log("Stopping server");
                        System.Diagnostics.Process settingsProcess = new System.Diagnostics.Process();
                        settingsProcess.StartInfo.FileName = settingsExe;
                        // The tray never changes the service itself; the settings program receives
                        // /stop or /start and acts on it.
                        settingsProcess.StartInfo.Arguments = "/stop";
                        settingsProcess.Start();
                    }
                    else if (sc.Status == ServiceControllerStatus.Stopped)
                    {
                        Log("Starting server");
                        System.Diagnostics.Process settingsProcess = new System.Diagnostics.Process();
                        settingsProcess.StartInfo.FileName = settingsExe;
                        settingsProcess.StartInfo.Arguments = "/start";
                        settingsProcess.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                Log("ERROR: Unable to start/stop server: " + ex.Message);
            }
        }

        private void settingsClick(object sender, EventArgs e)
        {
            try
            {
                System.Diagnostics.Process settingsProcess = new System.Diagnostics.Process();
                settingsProcess.StartInfo.FileName = GlobalCommon.ApplicationDirectory + 
                    ((brandedProductName == "MyMedia") ? "MyMediaSettings.exe" : "SettingsManager.exe");
                // Launch failures are ignored without a log entry.
                settingsProcess.Start();
            }
            catch
            {
            }
        }

        private void closeEventHandler(object sender, EventArgs e)
        {
            this.Hide();
        }

        void systemTray_EndSession(object sender, EventArgs e)
        {
            // Ending the session closes the program through the same Exit path as the menu.
            Exit();
        }

        internal void Hide()
        {
            try
            {
                // The icon is hidden before the handle is destroyed, and Exit follows.
                systemTray.ShowInSysTray = false;
                systemTray.DestroyHandle();
                Exit();
            }
            catch (Exception)
            {
            }
        }
	}

    /// <summary>
    /// Flag values used to specify icons in notifications.
    /// </summary>
    [Flags]
    internal enum NotifyIconBalloonIconFlags : int
    {
        NIIF_NONE = 0x00,
        NIIF_INFO = 0x01,
        NIIF_WARNING = 0x02,
        /// <summary>
        /// Icon types are alternatives, not bits (0x03 equals INFO|WARNING), so only NIIF_NOSOUND
        /// is meant to be OR-ed with one of them.
        /// </summary>
        NIIF_ERROR = 0x03,
        NIIF_NOSOUND = 0x10,
    }
}
