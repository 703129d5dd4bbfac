using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using JalreVio;
using OpenSource.UPnP;
using PageSnapshots;
using StandIns;
using Tmds.MDns;
using Xunit;

namespace Tests.WelroDex
{
    public class CaptureWindowTests
    {
        const string Page = "<html><head><title>Two clips</title></head><body><a id='more' href='other.html'>More</a>"
            + "<video id='small' src='small.mp4' width='320' height='180'></video>"
            + "<object id='wrap' width='400' height='300'><embed id='inner' src='inner.mp4' width='400' height='300'></object>"
            + "<video id='big' width='640' height='360'><source src='big.mp4'></video>"
            + "<video id='gone' src='gone.mp4' width='640' height='360' style='display:none'></video></body></html>";

        static readonly byte[] Clip = Encoding.ASCII.GetBytes("a clip of the big video");

        static void Serve(HttpListenerContext context)
        {
            byte[] body = context.Request.Url.AbsolutePath == "/page.html" ? Encoding.UTF8.GetBytes(Page) : Clip;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }

        /// <summary>Runs the window's messages until the condition holds.</summary>
        static bool Pump(Func<bool> condition)
        {
            return Install.WaitFor(() => { Application.DoEvents(); return condition(); }, 30000);
        }

        static T Find<T>(Control root) where T : Control
        {
            return Tests.SettingsManager.SiteAndSavedItemsTests.Find<T>(root, control => true);
        }

        static void Click(Control bar, string text)
        {
            bar.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>()).OfType<Button>().Single(b => b.Text == text).PerformClick();
        }

        static string StatusOf(BottomBar bar)
        {
            return bar.Controls[0].Controls.OfType<Label>().Single().Text;
        }

        /// <summary>
        /// Opens the page in the capture window with the renderer stand-in to cast to and account signed in, and runs
        /// body on it with the server's address and the saved items there were before; then removes the new ones.
        /// </summary>
        static void WithWindow(string account, Action<JalreVioForm, StandInRenderer, string, string[]> body)
        {
            var before = Directory.GetFiles(Directory.CreateDirectory(ToolbarConstants.RootFolderPath).FullName);
            using (var server = new LoopbackHttp(Serve))
            using (var renderer = new StandInRenderer())
            {
                ServiceBrowser.QueryEndPoint = new IPEndPoint(IPAddress.Loopback, 9);
                UPnPSmartControlPoint.SearchEndPoint = renderer.SearchEndPoint;
                using (var form = new JalreVioForm())
                {
                    form.Show();
                    form.OpenPage(server.Url + "page.html");
                    Assert.True(Pump(() => !form.IsSplashVisible));
                    Assert.True(Pump(() => Find<BottomBar>(form).Controls[0].Controls.OfType<ComboBox>().Single().Items.Count == 1));
                    CaptureServer.Account = account;
                    try
                    {
                        body(form, renderer, server.Url, before);
                    }
                    finally
                    {
                        CaptureServer.Account = null;
                        foreach (string item in Directory.GetFiles(ToolbarConstants.RootFolderPath).Except(before))
                            File.Delete(item);
                    }
                }
            }
        }

        [Fact]
        public void APageOpensWithItsVisibleInnermostVideosBestFirstAndASnapshotIsSaved()
        {
            WithWindow(null, (form, renderer, url, before) =>
            {
                PlayerPanel player = Find<PlayerPanel>(form);
                Assert.True(player.Visible);
                // The hidden video is left out, and the object keeps only the embed inside it.
                Assert.Equal(new[] { "big", "inner", "small" }, player.Sessions.Select(s => HtmlHelper.GetElementId(s.GetElement())));
                Assert.Same(player.Sessions[0], player.CurrentSession);

                Click(Find<BottomBar>(form), "Save");
                var xml = new XmlDocument();
                xml.Load(Directory.GetFiles(ToolbarConstants.RootFolderPath).Except(before).Single());
                Assert.Equal(("Two clips", url + "page.html", url + "big.mp4", "640x360", "1280x720"),
                    (xml.SelectSingleNode("//Title").InnerText, xml.SelectSingleNode("//Link").InnerText, xml.SelectSingleNode("//VideoDocUrl").InnerText,
                     xml.SelectSingleNode("//VideoSize").InnerText, xml.SelectSingleNode("//BrowserSize").InnerText));
                Assert.StartsWith("Saved: Two clips", StatusOf(Find<BottomBar>(form)));
            });
        }

        [Fact]
        public void WithoutAnAccountRecordingAndCastingOpenTheLoginDialog()
        {
            WithWindow(null, (form, renderer, url, before) =>
            {
                var titles = new List<string>();
                using (var timer = new Timer { Interval = 200 })
                {
                    timer.Tick += (sender, e) =>
                    {
                        foreach (UpgradeDialog dialog in Application.OpenForms.OfType<UpgradeDialog>().ToList())
                        {
                            titles.Add(dialog.Controls.Find("lblTitle", true).Single().Text);
                            dialog.Close();
                        }
                    };
                    timer.Start();
                    Click(Find<BottomBar>(form), "Record");
                    Click(Find<BottomBar>(form), "Cast");
                    Assert.True(Pump(() => titles.Count == 2));
                }
                Assert.Equal(new[] { "Thank you for using DraleDor", "Thank you for using DraleDor" }, titles);
                Assert.Equal("", renderer.Uri);
            });
        }

        [Fact]
        public void WithAnAccountTheVideoIsCastToTheRendererAndRecorded()
        {
            WithWindow("user@example.org", (form, renderer, url, before) =>
            {
                BottomBar bar = Find<BottomBar>(form);
                Click(bar, "Cast");
                Assert.True(Pump(() => renderer.State == "PLAYING"));
                Assert.Equal(url + "big.mp4", renderer.Uri);
                Assert.True(Pump(() => Find<CropPanel>(form).Visible));
                Assert.Equal("Stand-in renderer", Find<CropPanel>(form).GetDeviceName());

                Click(bar, "Record");
                Assert.True(Pump(() => StatusOf(bar).StartsWith("Completed")));
                string recording = Directory.GetFiles(ToolbarConstants.RootFolderPath, "*.mp4").Except(before).Single();
                Assert.Equal(Clip, File.ReadAllBytes(recording));
            });
        }

        [Fact]
        public void ACastToADeviceThatIsGoneIsReportedAsFailed()
        {
            WithWindow("user@example.org", (form, renderer, url, before) =>
            {
                renderer.Dispose();
                Click(Find<BottomBar>(form), "Cast");
                Assert.True(Pump(() => StatusOf(Find<BottomBar>(form)).StartsWith("CastFailed: Two clips → Stand-in renderer")));
            });
        }
    }
}
