using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using HtkJSeBvm6As3dyZ716;
using NetworkDeviceInfo;
using ResourceStrings;
using Xunit;

namespace Tests.SettingsManager
{
    public class PluginPageTests
    {
        [Fact]
        public void ThePageListsAPluginAndAnUntickedOneStaysListedAsDisabledAfterARestart()
        {
            string dir = Install.TempDir();
            Directory.CreateDirectory(Path.Combine(dir, StringTable.Get(95040)));
            PluginTests.BuildSample(Path.Combine(dir, StringTable.Get(95040), StringTable.Get(101228)));
            // The program forgets the choice itself at the end: Mono's registry caches keys per process.
            string output = PluginTests.RunProgram(dir, @"
                var form = Open();
                Rows(form);
                All(form).OfType<CheckBox>().First(box => box.Name == StringTable.Get(106344)).Checked = false;
                form.DisableActionAndApply();
                form.Close();
                form = Open();
                Rows(form);
                Microsoft.Win32.Registry.LocalMachine.CreateSubKey(StringTable.Get(102192) + ""sample"").DeleteValue(""Enabled"", false);");
            Assert.Equal(new[] { "row Sample True", "row Sample False" }, output.Split('\n').Where(line => line.StartsWith("row ")));
        }

        [Fact]
        public void AnInstalledPackageIsCopiedToThePluginFolderAndListed()
        {
            string dir = Install.TempDir();
            string sample = Path.Combine(dir, "sample.dll");
            PluginTests.BuildSample(sample);
            string package = Path.Combine(dir, "sample" + StringTable.Get(102250));
            var zipped = new MemoryStream();
            using (var zip = new ZipArchive(zipped, ZipArchiveMode.Create))
            using (Stream entry = zip.CreateEntry(StringTable.Get(104154) + "/" + StringTable.Get(101228)).Open())
            {
                byte[] bytes = File.ReadAllBytes(sample);
                entry.Write(bytes, 0, bytes.Length);
            }
            File.WriteAllBytes(package, new byte[512].Concat(zipped.ToArray()).ToArray());
            string output = PluginTests.RunProgram(dir, @"
                var form = Open();
                Rows(form);
                var list = All(form).OfType<PluginManagerUi.PluginListControl>().First();
                var host = (RenraDexPluginManager.PluginHost2)list.GetType().GetField(""pluginHost"", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(list);
                var timer = new Timer { Interval = 200 };
                timer.Tick += (sender, e) => { foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList()) dialog.Close(); };
                timer.Start();
                host.Execute(new[] { @""" + package + @""" });
                Rows(form);");
            Assert.Equal(new[] { "row Sample True" }, output.Split('\n').Where(line => line.StartsWith("row ")));
            Assert.Equal(File.ReadAllBytes(sample), File.ReadAllBytes(Path.Combine(dir, StringTable.Get(95040), StringTable.Get(101228))));
        }

        [Fact]
        public void TheOrderDialogSavesThePluginsInTheOrderChosen()
        {
            string folder = ScriptServices.ScriptEnvironment.GetInstance().GetScriptFolder();
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, StringTable.Get(102042)), "");
            File.WriteAllText(Path.Combine(folder, StringTable.Get(102056)), "");
            try
            {
                using (var form = new DeviceInfoForm())
                {
                    form.Show();
                    var list = SiteAndSavedItemsTests.Find<PluginManagerUi.PluginListControl>(form, control => true);
                    var host = (RenraDexPluginManager.PluginHost2)typeof(PluginManagerUi.PluginListControl).GetField("pluginHost", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(list);
                    SiteAndSavedItemsTests.AnswerDialog(() => host.ShowPluginDialog(form), dialog =>
                    {
                        SiteAndSavedItemsTests.Find<ListView>(dialog, view => true).Items[0].Selected = true;
                        SiteAndSavedItemsTests.Find<Button>(dialog, button => button.Name == StringTable.Get(105306)).PerformClick();
                        SiteAndSavedItemsTests.Find<Button>(dialog, button => button.Name == StringTable.Get(94170)).PerformClick();
                    });
                }
                string prefix = StringTable.Get(12644);
                Assert.Equal(new[] { prefix + StringTable.Get(102056), prefix + StringTable.Get(102042) }, SettingsStore.GetValue<string[]>(StringTable.Get(12332), "ToolbarOrder", null));
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(folder), true);
                SettingsStore.DeleteValue(StringTable.Get(12332), "ToolbarOrder");
            }
        }
    }
}
