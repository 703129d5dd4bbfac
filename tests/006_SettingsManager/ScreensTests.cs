using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Forms;
using App.Events;
using App.Forms;
using ConfirmDialogs;
using InviteCodeDialog;
using HtkJSeBvm6As3dyZ716;
using KioskBrowser;
using OAuthLogin;
using NavigateEvents;
using WebBrowserHost;
using ResourceStrings;
using RichTextEditing;
using Xunit;
using static Tests.SettingsManager.SiteAndSavedItemsTests;

namespace Tests.SettingsManager
{
    public class ScreensTests
    {
        [Fact]
        public void TheConfirmationFormClosesOnConfirmUnlessAHandlerCancels()
        {
            var options = new NameValueCollection { { "quality", "high" } };
            using (var form = new ConfirmationForm(options))
            {
                bool cancel = true;
                form.CloseRequested += (sender, e) => ((ClosingRequestArgs)e).Cancel = cancel;
                form.Show();
                form.EnableConfirmButton();
                Button confirm = Find<Button>(form, button => button.Text == StringTable.GetString(4064));

                confirm.PerformClick();
                Assert.True(form.Visible);
                Assert.Equal("high", form.GetCurrentOptions()["quality"]);

                cancel = false;
                confirm.PerformClick();
                Assert.False(form.Visible);
            }
        }

        [Fact]
        public void TheOkCancelHostFitsItsControlAndItsOkIsReenabledFromAnyThread()
        {
            using (var dialog = new ConfirmDialog())
            {
                var hosted = new TextBox { Width = 200, Height = 20 };
                dialog.AddCenteredControl(hosted);
                Assert.Equal(new System.Drawing.Size(220, 80), dialog.ClientSize);
                Button ok = Find<Button>(dialog, button => button.Name == "btnOk");
                Assert.False(ok.Enabled);

                dialog.Show();
                System.Threading.ThreadPool.QueueUserWorkItem(state => dialog.ReenableOkSafely(null, EventArgs.Empty));
                Assert.True(Install.WaitFor(() => { Application.DoEvents(); return ok.Enabled; }));
                ok.PerformClick();
                Assert.Equal(DialogResult.OK, dialog.DialogResult);
                Assert.False(dialog.Visible);
            }
        }

        [Fact]
        public void TheInviteFormReturnsTheTypedCode()
        {
            using (var form = new InviteCodeForm())
            {
                AnswerDialog(() => Assert.Equal(DialogResult.OK, form.ShowDialog()), dialog =>
                {
                    Find<TextBox>(dialog, box => true).Text = "INVITE-42";
                    Find<Button>(dialog, button => button.DialogResult == DialogResult.OK).PerformClick();
                });
                Assert.Equal("INVITE-42", form.InviteCode);
            }
        }

        /// <summary>Raises one of the browser's protected events, as the browser engine does.</summary>
        static void Raise(WebBrowser browser, Type owner, string method, EventArgs args)
        {
            owner.GetMethod(method, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(browser, new object[] { args });
        }

        [Fact]
        public void TheKioskBrowserKeepsToItsSiteAndDropsTheBrowserOnALaunch()
        {
            using (var form = new BrowserForm("http://127.0.0.1:9/start"))
            {
                form.Show();
                var browser = Find<ScriptableBrowser>(form, control => true);

                var inSite = new WebBrowserNavigatingEventArgs(new Uri("http://127.0.0.1:9/" + StringTable.Get(269798)), "");
                Raise(browser, typeof(WebBrowser), "OnNavigating", inSite);
                Assert.False(inSite.Cancel);
                // Off-site and not a web page: cancelled, and not handed to the system browser.
                var offSite = new WebBrowserNavigatingEventArgs(new Uri("ftp://127.0.0.1/file"), "");
                Raise(browser, typeof(WebBrowser), "OnNavigating", offSite);
                Assert.True(offSite.Cancel);

                var launch = new LaunchEventArgs("http://127.0.0.1:9/missing", "main", 404, false);
                Raise(browser, typeof(ScriptableBrowser), "OnNavigateError", launch);
                Assert.True(launch.Cancel);
                Assert.DoesNotContain(browser, form.Controls.Cast<Control>());
            }
        }

        [Fact]
        public void TheSignInFormAsksTheTokenServiceWithASignedRequest()
        {
            string key = StringTable.Get(12332), url = null;
            var settings = new[] { "OAuth_Request_Token", "OAuth_ConsumerKey", "OAuth_ConsumerSecret" };
            // The token service checks the HMAC-SHA1 signature over what it is sent and answers with a token pair.
            using (var service = new LoopbackHttp(context =>
            {
                var query = context.Request.QueryString;
                string parameters = string.Join("&", query.AllKeys.Where(name => name != "oauth_signature").OrderBy(name => name, StringComparer.Ordinal)
                    .Select(name => Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(query[name])));
                string signed = "GET&" + Uri.EscapeDataString(url) + "&" + Uri.EscapeDataString(parameters);
                using (var hmac = new System.Security.Cryptography.HMACSHA1(System.Text.Encoding.ASCII.GetBytes("secret&")))
                    context.Response.StatusCode = Convert.ToBase64String(hmac.ComputeHash(System.Text.Encoding.ASCII.GetBytes(signed))) == query["oauth_signature"]
                        && query["oauth_consumer_key"] == "consumer" ? 200 : 401;
                byte[] answer = System.Text.Encoding.ASCII.GetBytes("oauth_token=t" + query["oauth_nonce"] + "&oauth_token_secret=s1");
                context.Response.OutputStream.Write(answer, 0, answer.Length);
            }))
            {
                url = service.Url + "request_token";
                try
                {
                    SettingsStore.SetValue(key, settings[0], url);
                    SettingsStore.SetValue(key, settings[1], "consumer");
                    SettingsStore.SetValue(key, settings[2], "secret");
                    var client = new HttpApiClient.ApiClient();
                    var request = new HttpApiClient.ApiClient.RequestData();
                    request.SetRequestMethod(HttpApiClient.ApiClient.RequestMethod.Request_Token);
                    string sent = client.GetResponseText(request);
                    Assert.StartsWith("oauth_token=t", sent);

                    using (var form = new LoginForm())
                    {
                        form.StartAuthorization();
                        // The answer's fields are read through a hidden pattern text, so the form
                        // stops after the first leg.
                        Assert.Null(form.Result);
                    }
                }
                finally
                {
                    foreach (string name in settings)
                        SettingsStore.DeleteValue(key, name);
                }
            }
        }

        [Fact]
        public void ARichLinkBoxShowsTheLinkText()
        {
            using (var form = new Form())
            {
                var box = new RichLinkBox();
                form.Controls.Add(box);
                form.Show();
                try
                {
                    box.SurroundSelectionRtf("Visit us", "http://127.0.0.1/", 0);
                }
                catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
                {
                    // The link effect is set through user32, which only Windows has.
                }
                Assert.StartsWith("Visit us", box.Text);
            }
        }
    }
}
