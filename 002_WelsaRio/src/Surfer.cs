/*
 * A command-line updater for the ValnoTo Server. With -prep it downloads and prepares an update,
 * saves the plan as XML in the "dood" file under the update directory, and exits with 1 if files
 * need replacing, 0 if not, or -2 on failure. A later -update run reads that plan back, closes the
 * processes involved, stops the "ValnoTo Server" service, applies the plan, registers libraries
 * and restarts the service. With -restart it only stops and restarts the service. UpdateInfo holds
 * one file entry of a plan and decides, by version or timestamp and by MD5 checks, whether that
 * file needs replacing. Logging from every class goes to server.log through Surfer.Log.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Diagnostics;
using System.Xml;
using System.Globalization;
using System.Windows.Forms;
using System.ServiceProcess;
using Microsoft.Win32;

namespace WelsaRio
{
    /// <summary>
    /// One file entry of an update plan, built from the child elements of an XML node. Element
    /// names it does not know are ignored, and fields with no matching element keep their defaults
    /// (null, false, or AppCode value 0).
    /// </summary>
    class UpdateInfo
    {
        
        private string destinationPath;
        private string sourcePath;
        private string zipPath;
        private string url;
        private Version version;
        private string md5sum;
        private string zipmd5sum;
        private bool notifySuccess;
        private AppCode restart;
        private AppCode kill;
        private bool updateOnly;
        private bool ignoreFail;
        /// <summary>
        /// With no timestamp element this stays MinValue, so for an existing file with no version
        /// RequiresUpdate compares LastWriteTimeUtc &lt; MinValue, which is never true.
        /// </summary>
        private DateTime timestamp = DateTime.MinValue;


        /// <summary>
        /// Children are read in document order, and order matters: url only derives zipPath if no
        /// zipPath element came before it, while a later zipPath element overwrites the derived
        /// one. Malformed version, restart, kill, updateOnly or ignoreFail text makes the parse
        /// throw.
        /// </summary>
        internal UpdateInfo(XmlNode fileNode)
        {
            foreach (XmlNode node in fileNode.ChildNodes)
            {
                switch (node.Name)
                {
                    case "localPath":
                        destinationPath = node.InnerText;
                        
                        // bluntly support some special keynotes that are commonly expected
                        if (destinationPath.StartsWith("%", StringComparison.Ordinal))
                        {
                            // Splitting "%PROGRAMFILES%\App\x.exe" on '%' gives "", "PROGRAMFILES"
                            // and "\App\x.exe". Only that three-part shape is expanded; a path
                            // with more '%' signs or no closing one is kept as written.
                            string[] parts = destinationPath.Split('%');
                            
                            if (parts.Length == 3)
                            {
                                string environmentVariable = Environment.GetEnvironmentVariable(parts[1]);

                                // fall-back to known defaults
                                if (string.IsNullOrEmpty(environmentVariable))
                                {
                                    log("%" + parts[1] + "% does not exist, using built-in value");

                                    switch (parts[1].ToUpperInvariant())
                                    {
                                        case "VALNOTO":
                                            environmentVariable = GlobalCommon.ApplicationDirectory;
                                            break;
                                        case "PROGRAMFILES":
                                            // A 32-bit process on 64-bit Windows uses the x86
                                            // folder. In every other case it uses the normal
                                            // ProgramFiles folder.
                                            environmentVariable = Environment.GetFolderPath(!Environment.Is64BitProcess && Environment.Is64BitOperatingSystem ? Environment.SpecialFolder.ProgramFilesX86 : Environment.SpecialFolder.ProgramFiles);
                                            break;
                                        case "COMMONPROGRAMFILES":
                                            environmentVariable = Environment.GetFolderPath(!Environment.Is64BitProcess && Environment.Is64BitOperatingSystem ? Environment.SpecialFolder.CommonProgramFilesX86 : Environment.SpecialFolder.CommonProgramFiles);
                                            break;
                                    }
                                }
                                
                                // The leading separators are trimmed because Path.Combine returns
                                // a rooted second part unchanged and drops the base. For example,
                                // "\App\x.exe" becomes "App\x.exe", which is then joined under the
                                // expanded folder.
                                destinationPath = Path.Combine(environmentVariable, parts[2].TrimStart('\\', '/'));
                            }
                        }

                        break;
                    case "sourcePath":
                        this.sourcePath = node.InnerText;
                        break;
                    case "zipPath":
                        zipPath = node.InnerText;
                        break;
                    case "version":
                        version = new Version(node.InnerText);
                        break;
                    case "timestamp":
                        // The value is parsed with the invariant culture and converted to UTC, so
                        // it can be compared with LastWriteTimeUtc in RequiresUpdate.
                        timestamp = DateTime.Parse(node.InnerText, CultureInfo.InvariantCulture).ToUniversalTime();
                        break;
                    case "md5sum":
                        md5sum = node.InnerText;
                        break;
                    case "zipmd5sum":
                        zipmd5sum = node.InnerText;
                        break;
                    case "url":
                        url = node.InnerText;
                        
                        // The zip name is the last segment of the URL path, placed in
                        // Update.UpdateDirectory. A URL whose path ends in /pkg.zip gives
                        // UpdateDirectory\pkg.zip, so UpdateDirectory must be set before any plan
                        // is parsed.
                        if (string.IsNullOrEmpty(zipPath))
                            zipPath = Path.Combine(Update.UpdateDirectory, Path.GetFileName(new Uri(url).AbsolutePath));

                        break;
                    case "notifySuccess":
                        // Only the exact lowercase text "true" counts here. This differs from
                        // updateOnly and ignoreFail, which go through bool.Parse and also accept
                        // "True".
                        notifySuccess = (node.InnerText == "true");
                        break;
                    case "restart":
                        // The value is an integer, read with the invariant culture and cast to
                        // AppCode. Non-numeric text throws.
                        restart = (AppCode)int.Parse(node.InnerText, CultureInfo.InvariantCulture);
                        break;
                    case "kill":
                        kill = (AppCode)int.Parse(node.InnerText, CultureInfo.InvariantCulture);
                        break;
                    case "updateOnly":
                        updateOnly = bool.Parse(node.InnerText);
                        break;
                    case "ignoreFail":
                        ignoreFail = bool.Parse(node.InnerText);
                        break;
                }
            }
        }

        private static void log(string message)
        {
            Logger.Log("UpdateInfo: " + message);
        }

        internal string DestinationPath
        {
            get { return this.destinationPath; }
        }

        internal string SourcePath
        {
            get { return this.sourcePath; }
            set { this.sourcePath = value; }
        }

        internal string ZipPath
        {
            get { return this.zipPath; }
            set { this.zipPath = value; }
        }

        internal string URL
        {
            get { return this.url; }
        }

        internal Version Version
        {
            get { return this.version; }
        }

        internal DateTime Timestamp
        {
            get { return this.timestamp; }
        }

        internal string MD5Sum
        {
            get { return this.md5sum; }
        }

        internal string ZipMD5Sum
        {
            get { return this.zipmd5sum; }
        }

        internal bool NotifySuccess
        {
            get { return this.notifySuccess; }
        }

        internal AppCode Restart
        {
            get { return this.restart; }
        }

        internal AppCode Kill
        {
            get { return this.kill; }
        }

        internal bool UpdateOnly
        {
            get { return this.updateOnly; }
        }

        internal bool IgnoreFail
        {
            get { return this.ignoreFail; }
        }

        /// <summary>
        /// True only when the downloaded zip exists and its MD5 fingerprint matches ZipMD5Sum.
        /// </summary>
        internal bool IsDownloaded
        {
            get { return hashCheck(ZipPath, ZipMD5Sum); }
        }

        /// <summary>
        /// True only when the source file exists and its fingerprint matches MD5Sum.
        /// </summary>
        internal bool IsValid
        {
            get { return hashCheck(SourcePath, MD5Sum); }
        }

        /// <summary>
        /// Reads the whole file into memory and fingerprints it with MD5Custom. The match is
        /// ordinal, so the expected string must equal the fingerprint character for character,
        /// including letter case. A null expected hash never matches.
        /// </summary>
        private static bool hashCheck(string file, string expectedHash)
        {
            if (!File.Exists(file))
                return false;

            log(" Local File: " + file);

            byte[] md5checksum = File.ReadAllBytes(file);

            string localhash = new MD5Custom() { ValueAsByte = md5checksum }.FingerPrint;

            log(" Local Hash: " + localhash);
            log("Server Hash: " + expectedHash);

            if (localhash.Equals(expectedHash, StringComparison.Ordinal))
            {
                log("Hash Status: Match");
                return true;
            }
            else
            {
                log("Hash Status: Mismatch");
                return false;
            }
        }

        /// <summary>
        /// A missing destination needs an update unless UpdateOnly is set, in which case only
        /// existing files are replaced. If a version was given, file versions decide. Otherwise the
        /// file is updated when its last write time is older than the plan's timestamp.
        /// </summary>
        internal bool RequiresUpdate
        {
            get
            {
                if (!File.Exists(destinationPath))
                    return !UpdateOnly;
                
                if (version != null)
                    return new Version(FileVersionInfo.GetVersionInfo(destinationPath).FileVersion.Replace(", ", ".")) < version;

                FileInfo fileInfo = new FileInfo(destinationPath);

                return fileInfo.LastWriteTimeUtc < timestamp;
            }
        }

        /// <summary>
        /// The local side of ToString. It gives the file version (or "[No File]") when the plan
        /// uses versions, otherwise the file's last write time in UTC, in the universal sortable
        /// pattern.
        /// </summary>
        object localVersionString
        {
            get
            {
                if (version != null)
                    return File.Exists(destinationPath) ? (object)FileVersionInfo.GetVersionInfo(destinationPath).FileVersion.Replace(", ", ".") : "[No File]";

                FileInfo updateInfoDestinationPath = new FileInfo(destinationPath);
                
                return updateInfoDestinationPath.LastWriteTimeUtc.ToString(DateTimeFormatInfo.CurrentInfo.UniversalSortableDateTimePattern, CultureInfo.InvariantCulture);
            }
        }

        string onlineVersionString
        {
            get
            {
                // Shows the plan's version, or its UTC timestamp when no version was given,
                // matching whichever one RequiresUpdate compares.
                return version == null ? timestamp.ToString(DateTimeFormatInfo.CurrentInfo.UniversalSortableDateTimePattern, CultureInfo.InvariantCulture) : version.ToString();
            }
        }

        /// <summary>
        /// Produces one header line plus two indented lines. Entries that RequiresUpdate marks are
        /// flagged with "(*)", which means this reads the file system each time it is called.
        /// </summary>
        public override string ToString()
        {
            return destinationPath + "\r\n\tLocal Version:  " + localVersionString + "\r\n\tOnline Version: " + onlineVersionString + (RequiresUpdate ? " (*)" : string.Empty);
        }
    }

    /// <summary>
    /// The entry point, the service and process control, and the shared log.
    /// </summary>
    class Surfer
    {
        /// <summary>
        /// The string is joined without a separator, so ApplicationDataDirectory must end with one
        /// for the log to sit inside that folder.
        /// </summary>
        private static readonly string logfile = GlobalCommon.ApplicationDataDirectory + "server.log";

        [STAThread]
        static void Main(string[] args)
        {
            // Stays -1 when no -prep, -update or -restart switch was given, because the action
            // switch below has no default branch.
            int retVal = -1;

            try
            {
                initLog();
                
                // An empty argument list throws here, is caught below, and exits with -2.
                if (args == null || args.Length == 0)
                    throw new InvalidOperationException("Invalid usage");

                Log("***** Started \"" + argsToString(args) + "\" [" + Application.ProductVersion + "]");

                int processID = 0;
                Action action = Action.Unknown;

                // Prep and update runs share this directory and the plan file in it: -prep writes
                // the plan and -update reads it.
                Update.UpdateDirectory = Path.Combine(GlobalCommon.ApplicationDataDirectory, "Surfer");

                string updateFile = Path.Combine(Update.UpdateDirectory, "dood");
                string surferURL = string.Empty;
                string remoteVersion = string.Empty;

                // A switch that takes a value reads args[x + 1] without skipping it, and the loop
                // then checks that value as a switch too. A switch given as the last argument
                // throws IndexOutOfRange, which ends in -2. If several action switches are given,
                // the last one wins.
                for (int x = 0; x < args.Length; x++)
                {
                    switch (args[x])
                    {
                        case "-prep":
                            action = Action.Prep;
                            surferURL = args[x + 1];
                            break;
                        case "-update":
                            action = Action.Update;
                            break;
                        case "-restart":
                            action = Action.Restart;
                            break;
                        case "-pid":
                            processID = int.Parse(args[x + 1], CultureInfo.InvariantCulture);
                            break;
                        case "-ver":
                            remoteVersion = args[x + 1];
                            break;
                    }
                }

                Process process = null;

                try
                {
                    // The -pid process is optional. An id with no running process throws, which
                    // ends in -2.
                    if (processID != 0)
                        process = Process.GetProcessById(processID);

                    switch (action)
                    {
                        case Action.Prep:
                            Update update = Update.DownloadAndPrepare(surferURL, remoteVersion);

                            // A null result means preparation failed, and it is reported like any
                            // other failure.
                            if (update == null)
                            {
                                retVal = -2;   // prep failed
                            }
                            else if (update.RequiresUpdate)
                            {
                                string xml = update.WriteToXml();
                                File.WriteAllText(updateFile, xml);
                                retVal = 1;    // update required
                            }
                            else
                            {
                                retVal = 0;    // no update required
                            }

                            break;
                        case Action.Restart:
                            restartValnoToServer(process);

                            retVal = 0;

                            break;
                        case Action.Update:
                            // Reads the plan saved by an earlier -prep run. If that file is
                            // missing, the exception ends in -2.
                            Update plan = Update.CreateFromXml(File.ReadAllText(updateFile));

                            performUpdate(plan, process);
                            
                            retVal = 0;

                            break;
                    }
                }
                finally
                {
                    if (process != null)
                        process.Dispose();
                }
            }
            catch (Exception ex)
            {
                Log("ERROR: Failure in update/restart: " + ex);
                retVal = -2;
            }
            finally
            {
                Log("EXITING: " + retVal);
                // Runs on every path, so the last log line and the exit code always reflect
                // retVal.
                Environment.Exit(retVal);
            }
        }

        /// <summary>
        /// Joins the arguments with single spaces and removes the trailing space. It needs at least
        /// one argument, which Main checks first.
        /// </summary>
        private static string argsToString(string[] args)
        {
            StringBuilder sb = new StringBuilder();

            foreach (string arg in args)
                sb.Append(arg + " ");

            return sb.ToString().Substring(0, sb.Length - 1);
        }

        /// <summary>
        /// The order is: close processes named by the plan's kill codes, stop the server if needed,
        /// wait, record the notification setting, apply, and register libraries. The server is
        /// restarted in the finally block even if applying fails.
        /// </summary>
        private static void performUpdate(Update update, Process process)
        {
            foreach (string executablePath in Update.GetExecutablePathsForConsoleAppCodes(update.Kills))
                forceClose(executablePath);

            // Both server executables are closed by name, in case a process outlived the service
            // stop.
            if (update.RequiresValnoToServerRestart)
            {
                stopValnoToServer(process);

                // assume both Server components need updates and close the secondary component should process still exist
                forceClose(@"ValnoToServer.exe");
                forceClose(@"ValnoToServerLauncher.exe");
            }

            // wait 5 seconds for any write locks to dismiss.
            Log("Waiting 5 seconds to ensure potential file locks are removed...");
            // The fixed 5-second pause gives released file handles time to close before files are
            // overwritten.
            Thread.Sleep(5000);

            try
            {
                // Writing under HKLM needs administrative rights. A failure here is only logged
                // and does not stop the update.
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\ValnoTo\\ValnoTo\\CurrentVersion"))
                    key.SetValue("AutoUpdate", update.NotifyUpdate ? 1 : 0);
            }
            catch (Exception ex)
            {
                Log("WARNING: Failed caching update status: " + ex);
            }

            try
            {
                UpdateStatus updateStatus = update.Apply();

                // force install any libraries such as ffdshowEx
                foreach (UpdateInfo updateInfo in update.UpdateInfos)
                {
                    // Every entry with a library extension is registered, whether or not Apply
                    // changed it. This happens before the status is checked, so it also runs when
                    // the update failed.
                    string ext = Path.GetExtension(updateInfo.DestinationPath).ToLowerInvariant();

                    if (ext == ".dll" || ext == ".ocx" || ext == ".vxd" || ext == ".tlb" || ext == ".ax")
                    {
                        Log("Registering " + updateInfo.DestinationPath);
                        registerLibrary(updateInfo.DestinationPath);
                    }
                }

                switch (updateStatus)
                {
                    case UpdateStatus.Success:
                        // Only a full success writes to install.log and calls Update.Clean. On
                        // ignored failures the update directory is left as it is.
                        Log("*** Successfully finished patching " + update.UpdateInfos.Count + " file(s) ***", true);
                        Update.Clean();
                        break;
                    case UpdateStatus.SuccessWithIgnoredFailures:
                        Log("WARNING: Patch successfully finished with one or more ignored failures");
                        break;
                    case UpdateStatus.Failure:
                        // This exception passes through the finally block below, which restarts
                        // the server, and Main then turns it into exit code -2.
                        throw new InvalidOperationException("Update failed");
                }
            }
            finally
            {
                if (update.RequiresValnoToServerRestart)
                    startValnoToServer();
            }
        }

        /// <summary>
        /// Sets the interactive-process bit (0x100) in the service's Type value. The value must be
        /// stored as a DWORD, because any other type fails the int cast, and that failure is only
        /// logged.
        /// </summary>
        static void enableDesktopInteractive()
        {
            try
            {
                RegistryKey lmKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\ValnoTo Server", true);

                // Enable Desktop Interact
                if (lmKey != null)
                {
                    if (lmKey.GetValue("Type") != null)
                        lmKey.SetValue("Type", ((int)lmKey.GetValue("Type")) | 0x100);

                    lmKey.Close();
                }
            }
            catch (Exception ex)
            {
                Log("ERROR: Failure enabling DI: " + ex.Message);
            }
        }

        /// <summary>
        /// A failure to stop the service is logged but not rethrown, so the interactive flag is
        /// still set and Start is still attempted.
        /// </summary>
        static void restartValnoToServer(Process p)
        {
            using (ServiceController sc = new ServiceController("ValnoTo Server"))
            {
                try
                {
                    stopService(p, sc);
                }
                catch (Exception ex)
                {
                    Log("ERROR: Failure stopping/killing 'ValnoTo Server' process: " + ex.Message);
                }

                // Set desktop interact status before any updates, then restart to start immediately after update.
                // This will actually restart the service twice, but it needs to start sooner to process dependencies
                enableDesktopInteractive();
                
                Log("Restarting server...");

                sc.Start();
            }
        }

        static void stopValnoToServer(Process p)
        {
            using (ServiceController sc = new ServiceController("ValnoTo Server"))
                stopService(p, sc);
        }

        static void startValnoToServer()
        {
            using (ServiceController sc = new ServiceController("ValnoTo Server"))
            {
                Log("Starting server...");
                sc.Start();
            }
        }

        /// <summary>
        /// Stop is only requested when the service is running. WaitForStatus has no timeout here,
        /// so this call blocks until the service reports Stopped.
        /// </summary>
        static void stopService(Process p, ServiceController sc)
        {
            bool hadToStop = false;

            if (sc.Status == ServiceControllerStatus.Running)
            {
                sc.Stop();

                hadToStop = true;

                Log("Stopping server...");
            }

            sc.WaitForStatus(ServiceControllerStatus.Stopped);

            sc.Refresh();

            Log("Server status: " + sc.Status);

            // In Windows Vista, the service reports as stopped while the app actually
            // stops out-of-order - so we have to wait until app truly exits...
            if (p != null & hadToStop)
            {
                bool killed = waitForExit(p, 60000);

                Log("Process exited? " + killed);

                // Kill local process if service is still hung, this will allow
                // update installation to occur... but server may have problems
                if (!killed)
                    forceClose(p);
            }
        }

        /// <summary>
        /// Calls regsvr32 silently, with the ffdshowEx folder as the working directory, and waits
        /// at most 5 seconds. The exit code is not checked, and errors are only logged, because the
        /// new files are already in place.
        /// </summary>
        static void registerLibrary(string path)
        {
            try
            {
                using (Process p = new Process())
                {
                    p.StartInfo.FileName = "regsvr32.exe";
                    p.StartInfo.Arguments = "/s \"" + path + "\"";
                    p.StartInfo.WorkingDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), "ffdshowEx");
                    p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    p.StartInfo.UseShellExecute = false;
                    p.StartInfo.CreateNoWindow = true;
                    p.StartInfo.ErrorDialog = false;

                    if (p.Start())
                        p.WaitForExit(5000);
                }
            }
            catch (Exception ex)
            {
                Log("Unable to register library " + path + ": " + ex);
                // We don't want to fall back on previous update - by this time we have committed to new versions
            }
        }

        /// <summary>
        /// Accepts either a path or a process name. An existing path is reduced to its file name
        /// without extension, because GetProcessesByName expects that form.
        /// </summary>
        static void forceClose(string application)
        {
            try
            {
                if (File.Exists(application))
                    application = Path.GetFileNameWithoutExtension(application);

                // Under Mono, managed programs run as "mono" processes, so those are included when
                // their program path has the same name.
                Process[] processes = Process.GetProcessesByName(application).Concat(Process.GetProcesses().Where(p => p.ProcessName.StartsWith("mono", StringComparison.Ordinal) && Path.GetFileNameWithoutExtension(programPath(p)) == application)).ToArray();

                try
                {
                    foreach (Process process in processes)
                    {
                        try
                        {
                            // Only processes whose program path contains "ValnoTo" (an ordinal,
                            // case-sensitive match) are closed, so programs with the same name
                            // elsewhere are left running.
                            if (programPath(process).IndexOf("ValnoTo", StringComparison.Ordinal) != -1)
                                forceClose(process);
                        }
                        catch (Exception ex)
                        {
                            Log("ERROR: Unable to kill " + application + " process: " + ex.Message);
                        }
                    }
                }
                finally
                {
                    foreach (Process process in processes)
                    {
                        try
                        {
                            process.Dispose();
                        }
                        catch
                        {
                            // Ignore exceptions on dispose
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log("ERROR: Unable to detect/kill " + application + " process: " + ex.Message);
            }
        }

        // Under Mono a managed program runs as the runtime's process (named mono, its MainModule the runtime):
        // its command line names the program.
        static string programPath(Process p)
        {
            // For other processes the path comes from MainModule, which can throw for processes
            // this one cannot inspect. Callers catch that per process.
            if (!p.ProcessName.StartsWith("mono", StringComparison.Ordinal))
                return p.MainModule.FileName;

            // The cmdline file is NUL-separated. The runtime entry is skipped, and so are runtime
            // options starting with "-". For example,
            // "mono\0--debug\0/opt/ValnoTo/ValnoToServer.exe\0" gives
            // "/opt/ValnoTo/ValnoToServer.exe". With no program argument the result is empty or
            // null.
            return File.ReadAllText("/proc/" + p.Id + "/cmdline").Split('\0').Skip(1).FirstOrDefault(arg => !arg.StartsWith("-", StringComparison.Ordinal));
        }

        // Under Mono, WaitForExit returns at once for a process that this one did not start: poll whether its id still exists.
        static bool waitForExit(Process p, int milliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();

            // WaitForExit(0) only checks the state and does not block. Between checks, a lookup by
            // id that throws ArgumentException means the process is gone. A 5000 ms limit allows
            // about 50 checks, 100 ms apart.
            while (!p.WaitForExit(0))
            {
                try
                {
                    Process.GetProcessById(p.Id).Dispose();
                }
                catch (ArgumentException)
                {
                    return true;
                }

                if (watch.ElapsedMilliseconds >= milliseconds)
                    return false;

                Thread.Sleep(100);
            }

            return true;
        }

        /// <summary>
        /// Makes up to 15 attempts. Each attempt first asks the main window to close, uses Kill
        /// only if no close message could be sent, then waits up to 5 seconds. A process that
        /// accepts the close message but keeps running gets another attempt.
        /// </summary>
        static void forceClose(Process p)
        {
            for (int x = 0; x < 15; x++)
            {
                try
                {
                    Log("\tClosing " + p.ProcessName + ": " + p.Id + " (attempt " + x + ")");

                    // Checking this first makes an attempt on an already-exited process end
                    // quietly.
                    if (p.HasExited)
                        return;
                    
                    if (!p.CloseMainWindow())
                        p.Kill();

                    if (waitForExit(p, 5000))
                        return;
                }
                catch (System.ComponentModel.Win32Exception ex)
                {
                    // Win32 errors such as access denied are logged with the native code as eight
                    // hex digits, followed by a 5-second pause before the next attempt.
                    Log("ERROR: Process.Kill failure (" + ex.Message + ", 0x" + ex.NativeErrorCode.ToString("X8", CultureInfo.InvariantCulture) + ", Exited: " + p.HasExited + ")");
                    Thread.Sleep(5000);
                }
                catch (InvalidOperationException ex)
                {
                    // InvalidOperationException counts as success only if the process has exited.
                    // Otherwise it is rethrown and ends the attempts.
                    if (!p.HasExited)
                    {
                        Log("ERROR: Process not exited, but no underlying running process detected: " + ex.Message);
                        throw;
                    }
                    else
                    {
                        Log("NOTICE: InvalidOperationException, but p.HasExited returned true, assuming process is exited (" + ex.Message + ")");
                        return;   // ignore
                    }
                }
            }

            throw new InvalidOperationException("Timed out attempting to close process");
        }

        /// <summary>
        /// Appends a blank line to separate runs in server.log. Failures are ignored.
        /// </summary>
        static void initLog()
        {
            try
            {
                using(StreamWriter sr = new StreamWriter(logfile, true)) 
                    sr.WriteLine();
            }
            catch
            {
            }
        }

        internal static void Log(string message)
        {
            Log(message, false);
        }

        /// <summary>
        /// Each call opens, appends and closes the log, so every line is on disk before the next
        /// step runs. The install log path is the server log path with "server.log" replaced. Any
        /// exception is swallowed, so logging cannot interrupt an update.
        /// </summary>
        internal static void Log(string message, bool includeInstallLog)
        {
            try
            {
                DateTime t = DateTime.Now;
                // Uses local time in a fixed invariant format, with milliseconds, for example
                // "03/14/2024 09:05:07.042".
                string timeStamp = t.ToString("MM/dd/yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture) + " <SURFER> ";
                
                using (StreamWriter sr = new StreamWriter(logfile, true))
                    sr.WriteLine(timeStamp + message);

                if (includeInstallLog)
                {
                    using (StreamWriter sr = new StreamWriter(logfile.Replace("server.log", "install.log"), true))
                        sr.WriteLine(timeStamp + message);
                }
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Sends UpdateInfo's log messages into Surfer's server.log.
    /// </summary>
    class Logger
    {
        internal static void Log(string message)
        {
            Log(message, false);
        }

        internal static void Log(string message, bool encrypt)
        {
            Surfer.Log(message);
        }
    }
}
