/*
 * Turns script files in the environment's script folder into ScriptFile items and records whether
 * each was skipped as quarantined, disabled, loaded or failed. LoadAll and LoadFile build the
 * items and hand them to the base class; Load holds the per-file work.
 */
using System;
using System.Collections.Generic;
using System.IO;
using I1IcfGlRlbTvQTRLKKG;
using ScriptServices;
using e2TVM8nuanNPYQriNyj;
using ResourceStrings;
using System.Windows.Forms;

namespace ScriptCatalog
{
    partial class ScriptFile : Logger<ScriptFile>
    {
        internal delegate object ScriptResultHandler(ScriptSource script);

        /// <summary>
        /// Errors are logged with the path and the script is then treated as not quarantined.
        /// </summary>
        internal static bool IsScriptQuarantined(object scriptPath)
        {
            try
            {
                return ScriptEnvironment.GetInstance().IsQuarantined((string)scriptPath);
            }
            catch (Exception ex)
            {
                Log(StringTable.Get(101948) + (string)scriptPath +
                    StringTable.Get(7474) + ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Exceptions are swallowed, so a file whose loading threw is still returned; null comes
        /// back only if scriptPath is not a string.
        /// </summary>
        public static ScriptFile LoadFile(object scriptPath)
        {
            Reset();

            ScriptFile file = null;

            try
            {
                file = new ScriptFile((string)scriptPath);

                LoadItem(file);
            }
            catch
            {
            }

            return file;
        }

        /// <summary>
        /// If handler is not a ScriptResultHandler the cast throws and is logged, yet the finally
        /// still passes the files gathered so far to LoadItems.
        /// </summary>
        public static void LoadAll(int count, LoadCompleteHandler onLoadComplete, object handler)
        {
            Reset();

            List<Logger<ScriptFile>> files = new List<Logger<ScriptFile>>();

            try
            {
                ScriptEnvironment.GetInstance().PurgeFolders();

                ScriptEnvironment.GetInstance().CleanFolders();

                string folder = ScriptEnvironment.GetInstance().GetScriptFolder();

                if (Directory.Exists(folder))
                {
                    // A file matching both patterns gets two entries.
                    string[] firstFiles = Directory.GetFiles(folder, StringTable.Get(102042));
                    string[] secondFiles = Directory.GetFiles(folder, StringTable.Get(102056));

                    string[] allFiles = new string[firstFiles.Length + secondFiles.Length];

                    Array.Copy(firstFiles, allFiles, firstFiles.Length);
                    Array.Copy(secondFiles, 0, allFiles, firstFiles.Length, secondFiles.Length);

                    foreach (string fileName in allFiles)
                    {
                        ScriptFile file = new ScriptFile(fileName);

                        file.ScriptLoaded += (ScriptResultHandler)handler;
                        file.OnLoadComplete += onLoadComplete;

                        files.Add(file);
                    }
                }
            }
            catch (Exception ex)
            {
                Log(StringTable.Get(101360) + ex.Message);
            }
            finally
            {
                LoadItems(files, count);
            }
        }

        event ScriptResultHandler ScriptLoaded;
        string path;
        ScriptSource script;
        /// <summary>
        /// Holds the last subscriber's return value and stays null when no handler ran.
        /// </summary>
        object result;

        internal ScriptFile(string path)
        {
            this.path = path;
        }

        public string GetPath()
        {
            return path;
        }

        public ScriptSource GetScript()
        {
            return script;
        }

        public object GetResult()
        {
            return result;
        }

        public override void Load()
        {
            try
            {
                // When IsScriptQuarantined returns true the script is marked Skipped and never built.
                if (IsScriptQuarantined(path))
                {
                    SetState(LogLevel.Skipped, null);
                    return;
                }

                // Assigned before the enabled check, so GetScript also returns a disabled script.
                script = new ScriptSource(path);

                if (!((WelsaRio.RenraDex.Plugin.Plugin)script).Info.Enabled)
                {
                    SetState(LogLevel.Disabled, null);
                    return;
                }

                if (ScriptLoaded != null)
                    result = ScriptLoaded.Invoke(script);

                SetState(LogLevel.Loaded, null);
            }
            catch (Exception ex)
            {
                SetState(LogLevel.Failed, ex);
            }
        }
    }
}
