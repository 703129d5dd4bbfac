using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using HtkJSeBvm6As3dyZ716;
using NetworkDeviceInfo;
using ResourceStrings;
using SpeedTestApp;
using Xunit;

namespace Tests.SettingsManager
{
    public class SystemCheckTests
    {
        static readonly string SettingsKey = StringTable.Get(12332);
        static volatile string failing;

        static T Named<T>(Control parent, int id) where T : Control
        {
            return SiteAndSavedItemsTests.Find<T>(parent, control => control.Name == StringTable.GetString(id));
        }

        /// <summary>Opens the window with the services pointed at a loopback server and shows the System check page.</summary>
        static void WithPage(Action<SpeedTestForm, List<string>> check)
        {
            var requests = new List<string>();
            using (var web = new LoopbackHttp(context =>
            {
                string path = context.Request.Url.PathAndQuery;
                lock (requests) requests.Add(path);
                if (failing != null && path.StartsWith("/" + failing))
                {
                    context.Response.StatusCode = 500;
                    return;
                }
                // The three download files, by the sizes the speed test expects of them.
                int size = path.StartsWith("/" + StringTable.GetString(217844)) ? 1986284 : path.StartsWith("/" + StringTable.GetString(218242)) ? 1118012
                    : path.StartsWith("/" + StringTable.GetString(218308)) ? 245388 : 0;
                context.Response.OutputStream.Write(new byte[size], 0, size);
            }))
            {
                SettingsStore.SetValue(SettingsKey, "SpeedTest", web.Url);
                SettingsStore.SetValue(SettingsKey, "UpdateUrl", web.Url);
                try
                {
                    using (var form = new DeviceInfoForm())
                    {
                        form.Show();
                        check(SiteAndSavedItemsTests.Page<SpeedTestForm>(form), requests);
                    }
                }
                finally
                {
                    SettingsStore.DeleteValue(SettingsKey, "SpeedTest");
                    SettingsStore.DeleteValue(SettingsKey, "UpdateUrl");
                }
            }
        }

        [Fact]
        public void OpeningThePageMeasuresTheSpeedAndShowsHardwareAndProducts()
        {
            WithPage((page, requests) =>
            {
                Assert.True(Install.WaitFor(() => { Application.DoEvents(); return page.CurrentSpeed > 0; }, 20000));
                Assert.Equal(3, requests.Count);
                Assert.NotEqual("", Named<Label>(page, 219530).Text);
                Assert.NotEqual("", Named<Label>(page, 219332).Text);
                Assert.NotEqual("", Named<TextBox>(page, 220394).Text);
                Assert.NotEqual("", Named<TextBox>(page, 221082).Text);

                // A second part that fails ends the test with speed 0 and the button back.
                failing = StringTable.GetString(218242);
                try
                {
                    Named<Button>(page, 218538).PerformClick();
                    Assert.True(Install.WaitFor(() => { Application.DoEvents(); return page.CurrentSpeed == 0 && Named<Button>(page, 218538).Enabled; }, 20000));
                }
                finally
                {
                    failing = null;
                }
            });
        }

        [Fact]
        public void TheUpdateCheckAsksTheFeedForThisVersion()
        {
            WithPage((page, requests) =>
            {
                string shown = null;
                SiteAndSavedItemsTests.AnswerDialog(Named<Button>(page, 219084).PerformClick, dialog => { shown = dialog.Text; dialog.Close(); });
                Version version = typeof(SpeedTestForm).Assembly.GetName().Version;
                Assert.Contains("/" + version.Major + StringTable.Get(12948) + version.Minor + StringTable.Get(215398), requests);
                Assert.Equal(StringTable.GetString(216376), shown);
            });
        }

        [Fact]
        public void TheBenchmarkShowsTheStoredLevelAndAFailedRunKeepsIt()
        {
            SettingsStore.SetValue(SettingsKey, StringTable.GetString(31494), 45);
            try
            {
                WithPage((page, requests) =>
                {
                    Label level = Named<Label>(page, 219850);
                    Assert.Equal("Standard", level.Text);
                    Named<Button>(page, 219870).PerformClick();
                    Assert.True(Install.WaitFor(() => { Application.DoEvents(); return level.Text == StringTable.GetString(32746); }, 60000));
                    Assert.Equal(45, SettingsStore.BenchmarkScore);
                });
            }
            finally
            {
                SettingsStore.DeleteValue(SettingsKey, StringTable.GetString(31494));
            }
        }
    }
}
