/*
 * Downloads, checks, stages and installs file updates described by an update XML document, and
 * keeps a work directory for them. DownloadAndPrepare fetches the XML and parses it through
 * CreateFromXml, which keeps only entries whose UpdateInfo reports RequiresUpdate. It then
 * downloads and unzips each entry into UpdateDirectory, checks it with verifyFile, and prunes
 * stale files. Apply then copies each staged file over its destination, backing up originals into
 * an "orig" subdirectory and restoring them if a copy fails. UpdateDirectory is static state
 * shared by every step, so it must be set before DownloadAndPrepare, Apply or Clean run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Principal;
using System.Threading;
using System.Xml;
using Ionic.Zip;
using Microsoft.Win32;

namespace WelsaRio
{
    /// <summary>
    /// Holds the set of files one update will replace, plus whether the user should be told about
    /// it. Instances come from CreateFromXml or the constructor.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
    internal class Update
    {
        #region Static Methods

        /// <summary>
        /// Returns null when the update must be ignored: the running version is below
        /// minimumVersion, the build number is 999, or the version check throws. Otherwise it
        /// returns an Update whose list may be empty if no file needs replacing.
        /// </summary>
        internal static Update CreateFromXml(string xml)
        {
            var document = XmlDocumentFactory.CreateFromXml(xml);

            Version minimumVersion = null;

            try
            {
                var elements = document.GetElementsByTagName("minimumVersion");
                // The version gate only runs when exactly one minimumVersion element exists; with
                // none or several, the update is accepted without a version check.
                if (elements.Count == 1)
                {
                    string minimumVersionText = elements.Item(0).InnerText;
                    log("Minimum version required: " + minimumVersionText);

                    var currentVersion = new Version(FileVersionInfo.GetVersionInfo(Path.Combine(GlobalCommon.ApplicationDirectory, "ValnoToServer.exe")).FileVersion.Replace(", ", "."));
                    minimumVersion = new Version(minimumVersionText);

                    if (currentVersion < minimumVersion)
                    {
                        log("Ignoring update, minimum version required: " + minimumVersionText + ", current version: " + currentVersion);
                        return null;
                    }
                    
                    // The log message below names build number 999 as an internal build, and such
                    // builds ignore every update.
                    if (currentVersion.Build == 999)
                    {
                        log("Ignoring update, internal build detected.");
                        return null;
                    }
                }
            }
            catch (Exception ex)
            {
                log("Ignoring update, unable to determine minimumVersion: " + ex.Message);
                return null;
            }

            // Main loop to check the files, and enqueue them if they need an update.
            var elements2 = document.GetElementsByTagName("file");
            ICollection<UpdateInfo> updateInfos = new Collection<UpdateInfo>();
            // Entries that do not need updating are logged and dropped, so the rest of the class
            // only sees files to replace.
            foreach (XmlNode element in elements2)
            {
                var info = new UpdateInfo(element);
                log(info.ToString());

                if (info.RequiresUpdate)
                    updateInfos.Add(info);
            }

            // Optional field to indicate that this update is NOT hidden
            bool notifyUpdate = false;
            try
            {
                var elements3 = document.GetElementsByTagName("notify");
                // Only a single notify element equal to 1 turns notification on. "0", "2" or
                // several notify elements leave it off. Non-numeric text throws, is logged, and
                // also leaves it off.
                if (elements3.Count == 1)
                {
                    string notifyText = elements3.Item(0).InnerText;
                    notifyUpdate = int.Parse(notifyText, CultureInfo.InvariantCulture) == 1;
                }
            }
            catch (Exception ex)
            {
                log("NOTICE: Failure detecting 'notify' flag in update XML, defaulting to false: " + ex.Message);
            }

            return new Update(updateInfos, notifyUpdate);
        }

        /// <summary>
        /// Writes one element holding escaped text.
        /// </summary>
        private static void writeElement(XmlTextWriter writer, string tagName, string text)
        {
            writer.WriteStartElement(tagName);
            writer.WriteString(text);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Turns the update back into XML with the same element names CreateFromXml and
        /// DownloadAndPrepare expect: an updateInfo root holding notify and one file element per
        /// entry. No XML declaration is written, because WriteStartDocument is never called.
        /// </summary>
        internal string WriteToXml()
        {
            using (var sw = new StringWriter())
            using (var writer = new XmlTextWriter(sw))
            {
                writer.Formatting = Formatting.Indented;

                writer.WriteStartElement("updateInfo");

                // Write whether we want to notify the user
                writeElement(writer, "notify", NotifyUpdate ? "1" : "0");

                // Write all updateInfo elements
                foreach (UpdateInfo updateInfo in UpdateInfos)
                {
                    // Entries that no longer need updating are left out, so reading the output
                    // back yields only pending files.
                    if (! updateInfo.RequiresUpdate) continue;

                    writer.WriteStartElement("file");

                    writeElement(writer, "localPath", updateInfo.DestinationPath);
                    writeElement(writer, "sourcePath", updateInfo.SourcePath);
                    writeElement(writer, "zipPath", updateInfo.ZipPath);

                    // Write the version if it exists, otherwise write the timestamp
                    if (updateInfo.Version != null)
                        writeElement(writer, "version", updateInfo.Version.ToString());
                    else
                        writeElement(
                            writer,
                            "timestamp",
                            updateInfo.Timestamp.ToUniversalTime().ToString(
                                DateTimeFormatInfo.CurrentInfo.UniversalSortableDateTimePattern,
                                CultureInfo.InvariantCulture));

                    writeElement(writer, "md5sum", updateInfo.MD5Sum);
                    writeElement(writer, "zipmd5sum", updateInfo.ZipMD5Sum);

                    writeElement(writer, "ignoreFail", updateInfo.IgnoreFail ? "true" : "false");
                    writeElement(writer, "updateOnly", updateInfo.UpdateOnly ? "true" : "false");

                    // convert to ushort to convert to string
                    writeElement(writer, "kill", ((ushort) updateInfo.Kill).ToString(CultureInfo.InvariantCulture));
                    writeElement(writer, "restart", ((ushort) updateInfo.Restart).ToString(CultureInfo.InvariantCulture));

                    writer.WriteEndElement();
                }

                writer.WriteEndElement();

                return sw.ToString();
            }
        }

        /// <summary>
        /// The one work directory for downloads, extraction and backups. It defaults to an "Update"
        /// folder under the application data directory.
        /// </summary>
        internal static string UpdateDirectory
        {
            get { return _updateDirectory; }
            set { _updateDirectory = value; }
        }

        /// <summary>
        /// Returns a ready-to-apply Update only if the XML downloaded, parsed, passed the version
        /// gate, and every file downloaded and verified. In every other case it logs the cause and
        /// returns null, and it never throws.
        /// </summary>
        internal static Update DownloadAndPrepare(string updateUrl, string currentVersion)
        {
            try
            {
                string xml;

                try
                {
                    using (var client = new WebClient())
                    {
                        // The current version is sent as a request header only when one is given.
                        if (!string.IsNullOrEmpty(currentVersion))
                            client.Headers.Add("x-mmt-version", currentVersion);

                        xml = client.DownloadString(updateUrl);
                    }

                    // Check that the string is not empty and contains "<updateInfo>"
                    if (string.IsNullOrEmpty(xml) || xml.IndexOf("<updateInfo>", StringComparison.Ordinal) == -1)
                    {
                        log("WARNING: Update xml file is empty or invalid");
                        return null;
                    }
                }
                catch (WebException ex)
                {
                    log("WARNING: WebException downloading update xml file - " + ex.Message);
                    return null;
                }

                Update update = CreateFromXml(xml);
                if (update == null) return null;

                Directory.CreateDirectory(UpdateDirectory);

                bool verificationFailed = false;

                // Now verify each file
                foreach (UpdateInfo info in update.UpdateInfos)
                {
                    downloadUpdate(info);

                    // Validate if the file we downloaded has been verified
                    if (!verifyFile(info))
                    {
                        log("NOTICE: Unable to verify file '" + info.SourcePath + "' [" + info.URL + "], canceling update...");
                        verificationFailed = true;
                    }
                }

                // Get rid of anything that is lying around in here
                pruneDeadDownloads(update);

                return verificationFailed ? null : update;
            }
            catch (Exception ex)
            {
                log("ERROR: Failure preparing hotfix updates: " + ex);
                return null;
            }
        }

        /// <summary>
        /// Keeps only the zip and the extracted file of each current entry, and deletes every other
        /// file at the top level of UpdateDirectory. Subdirectories are not touched. Paths are
        /// compared by exact string match. A file that cannot be deleted is logged and skipped, and
        /// any other failure is logged without throwing.
        /// </summary>
        private static void pruneDeadDownloads(Update update)
        {
            try
            {
                ICollection<string> paths = new Collection<string>();

                // Add all the live paths to the list
                foreach (UpdateInfo info in update.UpdateInfos)
                {
                    if (File.Exists(info.ZipPath))
                        paths.Add(info.ZipPath);
                    if (File.Exists(info.SourcePath))
                        paths.Add(info.SourcePath);
                }

                // Get rid of any file that is not in the list
                foreach (string path in Directory.GetFiles(UpdateDirectory, "*.*"))
                {
                    if (! paths.Contains(path))
                    {
                        try { File.Delete(path); }
                        catch (Exception ex)
                        {
                            log("ERROR: Failure deleting file '" + path + "': " + ex.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log("ERROR: Failure pruning dead downloads: " + ex.Message);
            }
        }

        /// <summary>
        /// Removes the whole work directory and everything in it, if it exists.
        /// </summary>
        internal static void Clean()
        {
            var updateDir = new DirectoryInfo(UpdateDirectory);
            if (updateDir.Exists)
                deleteRecursive(updateDir);
        }

        /// <summary>
        /// Backs up each existing destination into orig, then copies the staged file over it. On
        /// the first failure that is not ignored, it restores every backed-up file already
        /// replaced, writes a failure mark to the registry, and stops. The returned status is
        /// Success, SuccessWithIgnoredFailures, or Failure.
        /// </summary>
        internal UpdateStatus Apply()
        {
            // Backups are stored by file name alone in one flat folder, and the rollback below
            // finds them by that same name.
            DirectoryInfo origDir = Directory.CreateDirectory(Path.Combine(UpdateDirectory, "orig"));

            // keep track of the files that were replaced successfully
            var replacedFiles = new ArrayList();
            // Updated only for ignored copy failures or for a failure that triggers rollback.
            UpdateStatus returnStatus = UpdateStatus.Success;

            foreach (UpdateInfo info in UpdateInfos)
            {
                // move the current version of the file to the "orig" subdirectory, in case we need to reset
                bool doReset = false;
                log(string.Format(CultureInfo.InvariantCulture, "Processing {0} -> {1}", info.SourcePath, info.DestinationPath), true);
                try
                {
                    // doReset records that a backup exists, so only files with a saved original
                    // are ever restored.
                    if (File.Exists(info.DestinationPath))
                    {
                        string oldVersion = FileVersionInfo.GetVersionInfo(info.DestinationPath).ProductVersion;
                        if (string.IsNullOrEmpty(oldVersion))
                            oldVersion = new FileInfo(info.DestinationPath).LastWriteTimeUtc.
                                ToString(DateTimeFormatInfo.CurrentInfo.UniversalSortableDateTimePattern, CultureInfo.InvariantCulture);
                        log("\tOld file: " + oldVersion, true);

                        string savedPath = Path.Combine(origDir.FullName, new FileInfo(info.DestinationPath).Name);
                        copyFile(info.DestinationPath, savedPath, true);
                        doReset = true;
                    }
                    else if (info.UpdateOnly)
                    {
                        log("\t*** Skipping update for unknown destination path: " + info.DestinationPath);
                        continue;
                    }

                    // The product version is logged when present; otherwise the UTC write time is
                    // logged instead.
                    string newVersion = FileVersionInfo.GetVersionInfo(info.SourcePath).ProductVersion;
                    if (string.IsNullOrEmpty(newVersion))
                        newVersion = new FileInfo(info.SourcePath).LastWriteTimeUtc.
                            ToString(DateTimeFormatInfo.CurrentInfo.UniversalSortableDateTimePattern, CultureInfo.InvariantCulture);
                    log("\tNew file: " + newVersion, true);

                    try
                    {
                        copyFile(info.SourcePath, info.DestinationPath, true);
                    }
                    catch (Exception ex)
                    {
                        log("NOTICE: Failure in file copy (ignored? " + info.IgnoreFail + "): " + ex.Message);
                        if (! info.IgnoreFail)
                        {
                            // the copy may have deleted the destination already: reset it too
                            if (doReset) replacedFiles.Add(info.DestinationPath);
                            // rethrow so we drop to bottom catch block
                            throw;
                        }

                        // For an ignored failure the loop goes on, and the untouched destination
                        // is still added to replacedFiles below when a backup exists.
                        returnStatus = UpdateStatus.SuccessWithIgnoredFailures;
                    }

                    // Newly created files have no backup, so they are not listed and are left in
                    // place on rollback.
                    if (! doReset) continue;

                    replacedFiles.Add(info.DestinationPath);
                }
                catch(Exception ex)
                {
                    log("ERROR: Failure updating, now rolling back: " + ex, true);
                    // Each restore is tried on its own, so one failure is logged and the rest are
                    // still attempted.
                    foreach (string destinationPath in replacedFiles)
                    {
                        // copy the original file back from the "orig" directory into where it belongs
                        try
                        {
                            log("Resetting " + destinationPath);
                            copyFile(Path.Combine(origDir.FullName, new FileInfo(destinationPath).Name), 
                                destinationPath, true);
                        }
                        catch(Exception ex2)
                        {
                            log("WARNING: Unable to reset " + destinationPath + " - " + ex2.Message);
                        }
                    }

                    // log in the registry that this update was attempted and failed
                    try
                    {
                    	using (RegistryKey key = Registry.LocalMachine.
                    	    CreateSubKey("SOFTWARE\\ValnoTo\\ValnoTo\\" +
                    	    "CurrentVersion\\"))
                        {
                            log("NOTICE: Marking AutoUpdate error in registry");
                            // The stored value puts the failure flag in the second byte and the
                            // notify flag in the lowest bit: failed with notify gives 0x101 (257),
                            // and failed without notify gives 0x100 (256). Any registry error is
                            // swallowed.
                            int failedFlag = 0x01;
                            key.SetValue(
                    	    	"AutoUpdate",
                                (failedFlag << 8) | (NotifyUpdate ? 0x01 : 0x00));
                    	}
                    }
                    catch
                    {
                    }

                    log("*** Finished patch attempt [FAILURE]", true);
                    returnStatus = UpdateStatus.Failure;
                    // Files after the failing one are never processed.
                    break;
                }
            }

            // clean up the "orig" directory
            deleteRecursive(origDir);

            return returnStatus;
        }

        #endregion

        #region Logging

        /// <summary>
        /// Every message is sent to the shared Logger with an "Update: " prefix.
        /// </summary>
        private static void log(string message)
        {
            Logger.Log("Update: " + message);
        }

        private static void log(string message, bool includeInInstallLog)
        {
            log(message);
        }

        #endregion

        #region Internal static methods

        /// <summary>
        /// Downloads the zip unless the entry reports it is already downloaded, then extracts every
        /// entry next to the zip, overwriting existing files. SourcePath ends up pointing at the
        /// last extracted entry, and the entry's Timestamp, if set, becomes that file's write time.
        /// Download, zip and path errors propagate to the caller.
        /// </summary>
        private static void downloadUpdate(UpdateInfo info)
        {
            log("Checking: " + info.URL);
            var uri = new Uri(info.URL);

            if (! info.IsDownloaded)
            {
                log("Fetching: " + info.URL);

                // Any old zip is removed before downloading to the same path.
                if (File.Exists(info.ZipPath))
                    File.Delete(info.ZipPath);

                using (var client = new WebClient())
                {
                    client.DownloadFile(uri, info.ZipPath);
                }
            }

            log("Temporary file: " + info.ZipPath + " [" + getHumanReadableFileSize(info.ZipPath) + "]");

            using (var zr = ZipFile.Read(info.ZipPath))
            {
                // Now extract to the directory of the zip.
                foreach (ZipEntry zipEntry in zr)
                {
                    // An entry whose name resolves outside the zip's folder stops the whole update
                    // before anything is written for it.
                    var folder = new FileInfo(info.ZipPath).Directory;
                    if (!isInsideFolder(folder.FullName, zipEntry.FileName))
                        throw new InvalidDataException("Zip entry '" + zipEntry.FileName + "' in '" + info.ZipPath + "' resolves outside of " + folder.FullName);
                    zipEntry.Extract(folder.FullName, ExtractExistingFileAction.OverwriteSilently);

                    string extractedFile = Path.Combine(folder.FullName, zipEntry.FileName);
                    log(" Unzipped file: " + extractedFile +
                        " [" + getHumanReadableFileSize(extractedFile) + "]");

                    // Update the source path, the zip contains only one eligible file to update
                    info.SourcePath = extractedFile;
                }
            }

            log("   Destination: " + info.DestinationPath);

            if (info.Timestamp != DateTime.MinValue)
            {
                File.SetLastWriteTimeUtc(info.SourcePath, info.Timestamp);
            }
        }

        /// <summary>
        /// Resolves the entry name against the folder and checks that the result still lies under
        /// it. A separator is added to the base first, so "C:\Upd\a.dll" passes while
        /// "C:\Upd2\a.dll" and "..\a.dll", which resolves to "C:\a.dll", fail. The prefix
        /// comparison ignores case.
        /// </summary>
        private static bool isInsideFolder(string folder, string entryName)
        {
            string basePath = Path.GetFullPath(folder);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                basePath += Path.DirectorySeparatorChar;
            string target = Path.GetFullPath(Path.Combine(basePath, entryName));
            return target.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Divides by 1024 while the size is at least 1024 and a larger unit exists, and shows one
        /// optional decimal. For example, 1536 bytes gives "1.5K", 5,000,000 gives "4.8M", and 3 GB
        /// stays in megabytes as "3072M". If the size cannot be read, the exception message is
        /// returned instead, so logging never throws.
        /// </summary>
        private static string getHumanReadableFileSize(string path)
        {
            try
            {
                var sizes = new[] { "B", "K", "M" };
                double filesize = new FileInfo(path).Length;
                int order = 0;
                while (filesize >= 1024 && order + 1 < sizes.Length)
                {
                    order++;
                    filesize = filesize / 1024;
                }

                return String.Format(CultureInfo.InvariantCulture, "{0:0.#}{1}", filesize, sizes[order]);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// When the entry reports it is invalid, both the extracted file and the zip are deleted,
        /// ignoring delete errors, so the next run downloads them again.
        /// </summary>
        private static bool verifyFile(UpdateInfo info)
        {
            if (! info.IsValid)
            {
                try
                {
                    if (File.Exists(info.SourcePath))
                        File.Delete(info.SourcePath);
                }
                catch {}
                try
                {
                    if (File.Exists(info.ZipPath))
                        File.Delete(info.ZipPath);
                }
                catch {}
                return false;
            }

            return true;
        }

        /// <summary>
        /// Deletes the files first, then subdirectories depth-first, then the directory itself. If
        /// a file cannot be deleted, the directory stays non-empty, so the final delete throws.
        /// Either error is logged and never propagates.
        /// </summary>
        private static void deleteRecursive(DirectoryInfo di)
        {
            try
            {
                // each file in the root
                foreach (FileInfo fi in di.GetFiles())
                {
                    // delete; want to keep the directory in case it is a system directory
                    try { File.Delete(fi.FullName); }
                    catch (Exception ex)
                    {
                        log("ERROR: Failed deleting " + fi.FullName + " - " + ex.Message);
                    }
                }

                // each directory in the root
                foreach (DirectoryInfo subDi in di.GetDirectories())
                {
                    deleteRecursive(subDi);
                }

                Directory.Delete(di.FullName);
            }
            catch (Exception ex)
            {
                log("ERROR: Failure recursively deleting directory " + di.FullName + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Creates the destination folder if needed and clears the existing file out of the way. If
        /// deleting it fails, for example because it is locked, it is moved aside to a ".mmu" name
        /// that is deleted once the copy ends. Copy errors propagate to the caller after that
        /// cleanup.
        /// </summary>
        private static void copyFile(string source, string destination, bool overwrite)
        {
            var destFile = new FileInfo(destination);

            // create the dest directory if it doesn't exist
            if (! Directory.Exists(destFile.Directory.FullName))
            {
                Directory.CreateDirectory(destFile.Directory.FullName);
            }

            // The source length is read before copying, to wait for the destination to reach the
            // same size.
            long size = new FileInfo(source).Length;

            // remove the destination file if it exists, because it may be read-only
            bool moved = false;
            string tempDest = destination + ".mmu";
            if (overwrite)
            {
                try
                {
                    if (File.Exists(destination))
                        File.Delete(destination);
                }
                catch
                {
                    // If the move also fails, the exception goes to the caller before any copy is
                    // tried.
                    File.Move(destination, tempDest);
                    moved = true;
                }
            }

            try
            {
                File.Copy(source, destination, overwrite);

                // wait for the copy to finish
                var s = new Stopwatch();
                s.Start();

                // Wait at most 10 seconds for the copied file to reach its full size.
                while (!File.Exists(destination))
                {
                    Thread.Sleep(100);
                }

                // The second wait polls every 100 ms until the length matches or 10 seconds pass,
                // then goes on either way.
                while (size != new FileInfo(destination).Length
                    && s.Elapsed.TotalSeconds < 10)
                {
                    Thread.Sleep(100);
                }
                s.Stop();

                // The source's write time is copied onto the destination, so the write time Apply
                // logs for a file without a version matches the staged file.
                File.SetLastWriteTimeUtc(destination, File.GetLastWriteTimeUtc(source));
            }
            finally
            {
                if (moved)
                {
                    try { File.Delete(tempDest); }
                    catch {}
                }
            }
        }

        /// <summary>
        /// Maps the console-app flags to executable paths. Both flags give two paths, and None
        /// gives an empty array. Paths are built by plain string joining, so ApplicationDirectory
        /// must end with a directory separator.
        /// </summary>
        internal static string[] GetExecutablePathsForConsoleAppCodes(AppCode code)
        {
            var exesToKill = new ArrayList();

            // Console applications
            if ((code & AppCode.SettingsManager) == AppCode.SettingsManager)
                exesToKill.Add(GlobalCommon.ApplicationDirectory + "SettingsManager.exe");
            if ((code & AppCode.RenraDex) == AppCode.RenraDex)
                exesToKill.Add(GlobalCommon.ApplicationDirectory + "RenraDex.exe");

            return (string[]) exesToKill.ToArray(typeof(string));
        }

        #endregion

        #region Private
        /// <summary>
        /// The constructor replaces this default with the collection it is given, which it stores
        /// as is.
        /// </summary>
        private ICollection<UpdateInfo> updateInfos = new Collection<UpdateInfo>();
        private bool notifyUpdate;
        private static string _updateDirectory = Path.Combine(GlobalCommon.ApplicationDataDirectory, "Update");

        internal Update(ICollection<UpdateInfo> updateInfos, bool notifyUpdate)
        {
            this.updateInfos = updateInfos;
            this.notifyUpdate = notifyUpdate;
        }
        #endregion

        #region Internal
        internal ICollection<UpdateInfo> UpdateInfos
        {
            get { return updateInfos; }
        }

        internal bool NotifyUpdate
        {
            get { return notifyUpdate; }
        }

        /// <summary>
        /// True when any entry's Restart flags include ValnoToServer.
        /// </summary>
        internal bool RequiresValnoToServerRestart
        {
            get { return (Restarts & AppCode.ValnoToServer) == AppCode.ValnoToServer; }
        }

        /// <summary>
        /// True if any entry needs updating; an empty list gives false.
        /// </summary>
        internal bool RequiresUpdate
        {
            get {
                foreach (UpdateInfo info in updateInfos)
                {
                    if (info.RequiresUpdate)
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// The bitwise OR of every entry's Restart flags; an empty list gives None.
        /// </summary>
        internal AppCode Restarts
        {
            get
            {
                AppCode code = AppCode.None;

                foreach (var info in updateInfos)
                    code |= info.Restart;

                return code;
            }
        }

        /// <summary>
        /// The bitwise OR of every entry's Kill flags; an empty list gives None.
        /// </summary>
        internal AppCode Kills
        {
            get
            {
                var code = AppCode.None;

                foreach (var info in updateInfos)
                    code |= info.Kill;

                return code;
            }
        }
        #endregion
    }
}
