/*
 * Logs plug-in messages to a per-ID file under the common application data folder and to
 * Diagnostics3.LogWriter. Each call asserts file permission and appends one timestamped line. Once
 * the file reaches 32768 bytes, the call writes a final line, copies the file to a backup, and
 * restarts it with a header. File errors go to Diagnostics3.LogWriter, and the message is sent
 * there after the file attempt.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.AccessControl;
using System.Security.Permissions;

namespace App.Plugins.Logging
{
    internal abstract class FileLoggingPluginHost : App.Plugins.Base.BasePluginHost
    {
        private string pluginName;

        private string backupPathBase;

        private string logFilePath;

        private object logLock;

        /// <summary>Each plug-in logs to a file of its own ID in the product's data folder.</summary>
        protected FileLoggingPluginHost(string id, string name) : base(id, name)
        {
            pluginName = name;
            // backupPathBase is the folder plus the plug-in ID with no extension; the live log
            // appends .log, and the backup appends a different suffix to the same base.
            backupPathBase = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ValnoTo", id);
            logFilePath = backupPathBase + ".log";
            logLock = new object();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SecurityTreatAsSafe]
        [SecurityCritical]
        public override void Log(string e)
        {
            new FileIOPermission(PermissionState.Unrestricted).Assert();
            try
            {
                FileStream fileStream = new FileStream(this.logFilePath, FileMode.Append, FileSystemRights.AppendData, FileShare.ReadWrite, 4096, FileOptions.None);
                try
                {
                    StreamWriter streamWriter = new StreamWriter(fileStream, System.Text.Encoding.UTF8);
                    try
                    {
                        // The cheap size check on the open stream runs first. The lock and a fresh
                        // FileInfo re-check follow only when the file looks full. If two calls
                        // both see it full, the second one finds it already truncated and does not
                        // rotate it again.
                        if (streamWriter.BaseStream.Length >= 32768L)
                        {
                            lock (this.logLock)
                            {
                                FileInfo fileInfo = new FileInfo(this.logFilePath);
                                if (fileInfo.Length >= 32768L)
                                {
                                    // The trailer is written before the writer closes, so it ends
                                    // up in the copy taken just after.
                                    streamWriter.WriteLine(ResourceStrings.StringTable.GetString(100772));
                                    streamWriter.Close();
                                    streamWriter.Dispose();
                                    streamWriter = null;
                                    fileStream.Close();
                                    fileStream.Dispose();
                                    fileStream = null;
                                    // If the copy or the reopen fails, the error is dropped here.
                                    // The writer is then null, so this call's entry ends up in the
                                    // outer catch instead of the file.
                                    try
                                    {
                                        File.Copy(this.logFilePath, this.backupPathBase + ResourceStrings.StringTable.GetString(100816), true);
                                        // FileMode.Create truncates the live log, so after
                                        // rotation it holds only the new header and the entry from
                                        // this call.
                                        fileStream = new FileStream(this.logFilePath, FileMode.Create, FileSystemRights.AppendData, FileShare.ReadWrite, 4096, FileOptions.None);
                                        streamWriter = new StreamWriter(fileStream, System.Text.Encoding.UTF8);
                                        streamWriter.WriteLine(ResourceStrings.StringTable.GetString(100832));
                                        streamWriter.Flush();
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }
                        streamWriter.WriteLine(DateTime.Now.ToString(ResourceStrings.StringTable.GetString(100882)) + ResourceStrings.StringTable.GetString(7474) + e);
                    }
                    finally
                    {
                        // These null checks are needed because rotation may already have closed
                        // and cleared the original writer and stream.
                        if (streamWriter != null)
                        {
                            streamWriter.Close();
                            streamWriter.Dispose();
                        }
                    }
                }
                finally
                {
                    if (fileStream != null)
                    {
                        fileStream.Close();
                        fileStream.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                Diagnostics3.LogWriter.Write(ResourceStrings.StringTable.GetString(100930) + this.pluginName + ResourceStrings.StringTable.GetString(100952) + ex.Message);
            }
            // This runs after both success and a reported failure, so the message reaches
            // Diagnostics3.LogWriter whether or not the file write worked.
            Diagnostics3.LogWriter.Write(ResourceStrings.StringTable.GetString(100930) + this.pluginName + ResourceStrings.StringTable.GetString(34678) + e);
            CodeAccessPermission.RevertAssert();
        }
    }
}
