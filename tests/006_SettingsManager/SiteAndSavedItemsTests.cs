using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DomainSettings;
using FileExplorer;
using HtkJSeBvm6As3dyZ716;
using JalreVioMedia;
using NetworkDeviceInfo;
using O10wxmXqsLI2C57QKY8;
using ResourceStrings;
using WelsaRio;
using Xunit;

namespace Tests.SettingsManager
{
    public class SiteAndSavedItemsTests
    {
        static readonly string SettingsKey = StringTable.Get(12332);

        /// <summary>Opens the page's tab, as a user does, and returns the page.</summary>
        internal static T Page<T>(DeviceInfoForm form) where T : Control
        {
            TabPage tab = form.Pages.TabPages.Cast<TabPage>().Single(page => page.Controls[0] is T);
            form.Pages.SelectedTab = tab;
            Application.DoEvents();
            return (T)tab.Controls[0];
        }

        internal static T Find<T>(Control parent, Func<T, bool> match) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                var found = child as T;
                if (found != null && match(found))
                    return found;
                found = Find(child, match);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>Runs action; the modal dialog it opens is handed to answer, which closes it.</summary>
        internal static void AnswerDialog(Action action, Action<Form> answer)
        {
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.Modal);
                    if (dialog != null)
                    {
                        timer.Stop();
                        answer(dialog);
                    }
                };
                timer.Start();
                action();
            }
        }

        [Fact]
        public void WithoutAChoiceTheSiteFollowsTheCountryAndAChoiceIsKept()
        {
            SettingsStore.DeleteValue(SettingsKey, StringTable.Get(46286));
            using (var geo = WebHelpersTests.GeoService(StringTable.Get(46334)))
            {
                try
                {
                    SettingsStore.SetValue(SettingsKey, "Geo_CURRENT_CODE", geo.Url + "geo");
                    AmazonDomainConfig.SetInstance(new AmazonDomainConfig());
                    Assert.Equal(AmazonDomain.Germany, AmazonDomainConfig.GetInstance().GetDomain());
                }
                finally
                {
                    SettingsStore.DeleteValue(SettingsKey, "Geo_CURRENT_CODE");
                }
            }

            using (var form = new DeviceInfoForm())
            {
                form.Show();
                var sites = Find<ComboBox>(Page<AmazonDomainSelector>(form), box => true);
                Assert.Equal(2, sites.SelectedIndex);
                sites.SelectedIndex = 1;
                Assert.True(form.GetBusyState());
                form.DisableActionAndApply();
            }

            // As after a restart: the stored choice is read back.
            AmazonDomainConfig.SetInstance(new AmazonDomainConfig());
            Assert.Equal(AmazonDomain.UK, AmazonDomainConfig.GetInstance().GetDomain());
            Assert.Equal(string.Format(StringTable.Get(46350), "www.amazon.co.uk"), AmazonDomainConfig.GetInstance().GetDisplayName());
        }

        [Fact]
        public void SavedItemsAreListedPreviewedAndDeletedOnApplyOnly()
        {
            string folder = Directory.CreateDirectory(DeviceInfoForm.SavedItemsFolder).FullName;
            foreach (string file in Directory.GetFiles(folder))
                File.Delete(file);
            string first = Path.Combine(folder, "first.xml"), second = Path.Combine(folder, "second.xml");
            new JalreVioMediaItem { Title = "First clip", Description = "one", Link = "http://127.0.0.1/1" }.SaveToFile(first);
            new JalreVioMediaItem { Title = "Second clip", Description = "two", Link = "http://127.0.0.1/2" }.SaveToFile(second);

            foreach (bool apply in new[] { false, true })
            {
                using (var form = new DeviceInfoForm())
                {
                    form.Show();
                    var browser = Page<FileBrowserControl>(form);
                    var list = Find<ListView>(browser, view => true);
                    // No up-entry at the root.
                    Func<string[]> titles = () => list.Items.Cast<ListViewItem>().Select(item => item.Text).OrderBy(text => text).ToArray();
                    Assert.Equal(new[] { "First clip", "Second clip" }, titles());

                    foreach (ListViewItem item in list.Items)
                        item.Selected = item.Text == "First clip";
                    string previewed = null;
                    AnswerDialog(Find<Button>(browser, button => button.Text == StringTable.GetString(53246)).PerformClick,
                        dialog => { previewed = dialog.Text; dialog.Close(); });
                    Assert.Equal("First clip", previewed);

                    AnswerDialog(Find<Button>(browser, button => button.Text == StringTable.GetString(53200)).PerformClick,
                        dialog => dialog.DialogResult = DialogResult.Yes);
                    Assert.Equal(new[] { "Second clip" }, titles());
                    Assert.True(File.Exists(first));
                    if (apply)
                        form.DisableActionAndApply();
                }
                Assert.Equal(!apply, File.Exists(first));
                Assert.True(File.Exists(second));
            }
            File.Delete(second);
        }
    }
}
