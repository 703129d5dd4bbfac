using System.IO;
using System.Reflection;
using System.Linq;
using System.Windows.Forms;
using FileWatchUi;
using HtkJSeBvm6As3dyZ716;
using NetworkDeviceInfo;
using ResourceStrings;
using Xunit;
using static Tests.SettingsManager.SiteAndSavedItemsTests;

namespace Tests.SettingsManager
{
    public class MediaFoldersTests
    {
        /// <summary>Picks folder in the folder dialog (Mono's, reached through its tree view) and presses OK.</summary>
        static void PickFolder(Form dialog, string folder)
        {
            var tree = dialog.Controls.OfType<TreeView>().Single();
            var browser = (FolderBrowserDialog)tree.GetType().GetField("parentDialog", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tree);
            browser.SelectedPath = folder;
            dialog.Controls.OfType<Button>().First(button => button.Text == "OK").PerformClick();
        }

        [Fact]
        public void AnAddedFolderAndItsExtensionsComeBackWhenTheWindowReopens()
        {
            foreach (string name in SettingsStore.GetValues(StringTable.Get(246230)).Keys)
                SettingsStore.DeleteValue(StringTable.Get(246230), name);
            string folder = Install.TempDir();

            using (var form = new DeviceInfoForm())
            {
                form.Show();
                var panel = Page<FileWatchPanel>(form);
                AnswerDialog(Find<Button>(panel, button => button.Text == StringTable.Get(266986)).PerformClick, dialog => PickFolder(dialog, folder));
                Find<RichTextBox>(panel, box => true).Text = " .MP4 ";
                Assert.True(form.GetBusyState());
                form.DisableActionAndApply();
            }

            using (var form = new DeviceInfoForm())
            {
                form.Show();
                var panel = Page<FileWatchPanel>(form);
                Assert.Equal(new[] { folder }, Find<ListView>(panel, view => true).Items.Cast<ListViewItem>().Select(item => item.Text));
                // Extensions are trimmed and lowered, then joined and cut by the table's separator text.
                string joined = ".mp4" + StringTable.Get(20264);
                Assert.Equal(joined.Substring(0, joined.Length - 1), Find<RichTextBox>(panel, box => true).Text);
            }
        }

        [Fact]
        public void TheGaugeFollowsTheServersScanStatus()
        {
            string status = Path.Combine(Directory.CreateDirectory(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData),
                StringTable.Get(14514), StringTable.Get(1696))).FullName, StringTable.Get(264576));
            File.WriteAllText(status, "30;120");
            string format = StringTable.Get(264770);
            using (var form = new DeviceInfoForm())
            {
                form.Show();
                var gauge = Find<ProgressGauge>(Page<FileWatchPanel>(form), control => true);
                Assert.Equal(StringTable.Get(264748) + 120.ToString(format) + StringTable.Get(264784), gauge.Text);

                File.WriteAllText(status, "120;120");
                Assert.True(Install.WaitFor(() => { Application.DoEvents(); return gauge.Text == 120.ToString(format) + StringTable.Get(264800); }));
            }
            File.Delete(status);
        }
    }
}
