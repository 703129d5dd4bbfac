using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using e2TVM8nuanNPYQriNyj;
using KIogVknXVr1sDumHtKO;
using Microsoft.CSharp;
using Microsoft.Win32;
using PluginBootstrap;
using PluginLoading;
using PluginOptionStore;
using PluginOptionsModel;
using RenraDexHostBridge;
using RenraDexPluginLoader;
using ResourceStrings;
using Sandbox;
using WelsaRio.Plugin;
using WelsaRio.RenraDex.Plugin;
using Xunit;

namespace Tests.SettingsManager
{
    public class PluginTests
    {
        /// <summary>A provider plug-in of the first API, as a third party writes one; its settings throw when told to.</summary>
        internal const string SampleSource = @"
using System.Collections.Specialized;
using WelsaRio.Plugin;
public class SampleSettings : IRenraDexProviderSettings
{
    public SampleSettings() { if (System.IO.File.Exists(System.IO.Path.Combine(System.IO.Path.GetTempPath(), ""valnoto-sample-fail""))) throw new System.InvalidOperationException(""broken""); }
    public string ID { get { return ""SAMPLE""; } }
    public string Name { get { return ""Sample""; } }
}
public class SampleProvider : IRenraDexProvider
{
    IRenraDexHost host;
    public string ID { get { return ""sample.provider""; } }
    public string Name { get { return ""Sample""; } }
    public void SetRenraDexHost(IRenraDexHost host) { this.host = host; }
    public string Resolve(SharedMediaFileInfo info)
    {
        host.LogMessage(""resolve "" + info.Id);
        return ""<playbackOptions><Ad position='0'>http://127.0.0.1/pre</Ad><Type mediaFormat='ISM'>http://127.0.0.1/"" + info.Id + ""?max="" + host.MaximumAllowedBitrate + ""</Type><Properties><quality>"" + host.Properties[""quality""] + ""</quality></Properties><Ad position='60' duration='30'>http://127.0.0.1/mid</Ad></playbackOptions>"";
    }
    public Payload GetSharedMedia(string searchText, bool reversed, int start, int end)
    {
        Payload payload = new Payload();
        for (int i = start; i < end; i++)
            payload.Items.Add(new SharedMediaFileInfo { Id = searchText + (reversed ? end - 1 - i + start : i) });
        return payload;
    }
}";

        /// <summary>Builds the sample into file, against the settings program's plug-in API.</summary>
        internal static void BuildSample(string file)
        {
            var options = new CompilerParameters(new[] { typeof(PluginHost).Assembly.Location, "System.dll" }, file);
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(options, SampleSource);
            Assert.False(results.Errors.HasErrors, results.Errors.Count > 0 ? results.Errors[0].ToString() : "");
        }

        /// <summary>
        /// Runs body as the Main of a program in a copy of the install folder and gives what it
        /// printed. New AppDomains take the setup of the process's first domain, which in the test
        /// host is not the install folder, so the sandbox chain runs in a process of its own as in
        /// the settings program. The program is named Tests so it may call internals as the tests do.
        /// </summary>
        internal static string RunProgram(string dir, string body)
        {
            foreach (string file in Directory.GetFiles(Install.Dir))
                if (file.EndsWith(".exe") || file.EndsWith(".dll"))
                    File.Copy(file, Path.Combine(dir, Path.GetFileName(file)), true);
            string exe = Path.Combine(dir, "Tests.exe");
            var options = new CompilerParameters(new[] { Path.Combine(dir, "SettingsManager.exe"), "System.dll", "System.Core.dll", "System.Drawing.dll", "System.Windows.Forms.dll" }, exe) { GenerateExecutable = true };
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(options,
                "using System; using System.IO; using System.Linq; using System.Collections.Generic; using System.Windows.Forms; using ResourceStrings; using PluginLoading; using PluginBootstrap; using Sandbox; using KIogVknXVr1sDumHtKO; using e2TVM8nuanNPYQriNyj;\n" +
                "static class Program {\n" +
                "static IEnumerable<Control> All(Control c) { return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x))); }\n" +
                "static NetworkDeviceInfo.DeviceInfoForm Open() { var form = new NetworkDeviceInfo.DeviceInfoForm(); form.Show(); Application.DoEvents(); return form; }\n" +
                "static void Rows(Form form) { foreach (Login.LoginControl row in All(form).OfType<Login.LoginControl>()) Console.WriteLine(\"row \" + row.Account.Name + \" \" + row.RememberMe); }\n" +
                "static void Main() {\n" + body + "\n} }");
            Assert.False(results.Errors.HasErrors, results.Errors.Count > 0 ? results.Errors[0].ToString() : "");
            var info = new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = dir };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(60000));
                return output;
            }
        }

        [Fact]
        public void APluginFileIsLoadedInASandboxAndAFailingOneIsAnErrorUntilQuarantined()
        {
            string dir = Install.TempDir();
            string folder = Path.Combine(dir, StringTable.Get(95040));
            Directory.CreateDirectory(folder);
            BuildSample(Path.Combine(folder, StringTable.Get(101228)));
            string fail = Path.Combine(Path.GetTempPath(), "valnoto-sample-fail");
            string output = RunProgram(dir, @"
                Logger<PluginLoader>.Log = Console.WriteLine;
                RegistryBootstrap.RegisterPlugins();
                string file = Path.Combine(PluginManager.GetInstance().GetPluginFolder(), StringTable.Get(101228));
                for (int i = 0; i < 3; i++) {
                    if (i == 1) File.WriteAllText(""" + fail + @""", """");
                    if (i == 2) { File.Delete(""" + fail + @"""); PluginLoader.RemovePlugin(file); }
                    PluginLoader.LoadPluginsFromDirectory(PluginHostConfig.J3DF008vE3, SandboxManager.SecurityZone.MyComputer, 30,
                        (item, error) => Console.WriteLine(""state "" + (int)((PluginLoader)item).GetState() + "" "" + (error == null ? """" : error.GetBaseException().Message)),
                        new PluginLoader.PluginFailedHandler((plugin, sender, args) => { }));
                }");
            Assert.Equal(new[] { "state " + (int)PluginLoader.LogLevel.Loaded + " ", "state " + (int)PluginLoader.LogLevel.Error + " broken", "state " + (int)PluginLoader.LogLevel.Invalid + " " },
                output.Split('\n').Where(line => line.StartsWith("state ")));
        }

        [Fact]
        public void AFirstApiProviderBrowsesAndResolvesAnItemWithItsAdsThroughTheAdapter()
        {
            string file = Path.Combine(Install.TempDir(), "sample.dll");
            BuildSample(file);
            Registry.LocalMachine.CreateSubKey(StringTable.Get(102192) + "sample.provider").SetValue("Properties", "<Properties><quality>high</quality></Properties>");
            RegistryBootstrap.RegisterPlugins();
            var loader = new ProviderLoader();
            loader.LoadPlugin(file, new PluginHostConfig(null, PluginHostConfig.PartKind.Provider), RegistryBootstrap.Instance);

            Payload page = loader.Provider.GetSharedMedia("clip", true, 0, 3);
            Assert.Equal(new[] { "clip2", "clip1", "clip0" }, page.Items.Select(i => i.Id));

            PlaybackDescriptor playback = loader.Provider.CreatePlaybackDescriptor(page.Items[1]);
            Assert.Equal(new[] { "http://127.0.0.1/pre", "http://127.0.0.1/clip1?max=500" }, playback.Items.Select(i => i.Uri));
            Assert.All(playback.Items, i => Assert.Equal(WelsaRio.RenraDex.Plugin.MediaFormat.ISM, i.Format));
            AdItem ad = Assert.Single(playback.Items[1].Ads);
            Assert.Equal(new object[] { "http://127.0.0.1/mid", 60L, 30 }, new object[] { ad.Uri, ad.Position, ad.Duration });
            Assert.Equal("high", playback.Options["quality"]);
            Assert.Equal("sample.provider", loader.Provider.Info.ID);
        }

        [Fact]
        public void ScriptFilesReportTheirStatesAndADisabledOneStaysListed()
        {
            string folder = ScriptServices.ScriptEnvironment.GetInstance().GetScriptFolder();
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, StringTable.Get(102042)), "");
            File.WriteAllText(Path.Combine(folder, StringTable.Get(102056)), "");
            Registry.LocalMachine.CreateSubKey(StringTable.Get(102192) + StringTable.Get(102056)).SetValue("Enabled", 0);
            RegistryBootstrap.RegisterPlugins();
            var states = new List<string>();
            try
            {
                ScriptCatalog.ScriptFile.LoadAll(30, (item, error) => { lock (states) states.Add(Path.GetFileName(((ScriptCatalog.ScriptFile)item).GetPath()) + " " + (int)item.GetState()); }, null);
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(folder), true);
            }
            states.Sort();
            Assert.Equal(new[] { StringTable.Get(102042) + " " + (int)ScriptCatalog.ScriptFile.LogLevel.Loaded, StringTable.Get(102056) + " " + (int)ScriptCatalog.ScriptFile.LogLevel.Reloaded }, states);
        }

        [Fact]
        public void AHostKeepsItsPluginsOptionsAndProtectedValueInTheRegistry()
        {
            RegistryBootstrap.RegisterPlugins();
            PluginHost host = RegistryBootstrap.Instance.Create("Options.Test", "Options test");
            var info = new PluginInfo(host, "plugin.dll", null, new SettingsAttribute("Options.Test", "Options test"));
            RegistryService store = host.GetService<RegistryService>();

            string secretName = StringTable.Get(94324);
            store.Write(info, secretName, "pass word");
            object raw = Registry.LocalMachine.OpenSubKey(StringTable.Get(102192) + "options.test").GetValue(secretName);
            Assert.IsType<byte[]>(raw);
            Assert.DoesNotContain("pass word", Encoding.UTF8.GetString((byte[])raw));
            Assert.Equal("pass word", store.Read(info, secretName));

            info.Enabled = false;
            Assert.False(info.Enabled);
            store.Delete(info, "Enabled");
            Assert.True(info.Enabled);

            var settings = new SampleSettingsStandIn();
            var options = new PluginOptionsInfo(settings, host, "plugin.dll", "1.0");
            options.StoreOptions(new OptionsCollection(new NameValueCollection { { "quality", "high" }, { "$session", "x" } }));
            NameValueCollection read = ((OptionsCollection)new PluginOptionsInfo(settings, host, "plugin.dll", "1.0").Options).Properties;
            Assert.Equal("high", read["quality"]);
            Assert.Null(read["$session"]);
        }

        [Fact]
        public void TheChosenBitrateReachesAFirstApiPluginAsItsCap()
        {
            string key = StringTable.Get(12332);
            RegistryBootstrap.RegisterPlugins();
            PluginHost host = RegistryBootstrap.Instance.Create("Options.Test", "Options test");
            IRenraDexHost adapter = new RenraDexHostAdapter(new PluginOptionsInfo(new SampleSettingsStandIn(), host, "plugin.dll", "1.0"));
            try
            {
                foreach (double kbps in new[] { 500.0, 850.0, 1300.0, 2300.0 })
                {
                    Registry.LocalMachine.CreateSubKey(key).SetValue("Bitrate", kbps.ToString());
                    Assert.Equal(kbps, adapter.MaximumAllowedBitrate);
                }
            }
            finally
            {
                Registry.LocalMachine.CreateSubKey(key).DeleteValue("Bitrate", false);
            }
        }

        class SampleSettingsStandIn : IRenraDexProviderSettings
        {
            public string ID { get { return "Options.Test"; } }
            public string Name { get { return "Options test"; } }
        }
    }
}
