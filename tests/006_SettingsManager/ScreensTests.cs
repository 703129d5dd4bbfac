using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Forms;
using App.Events;
using App.Forms;
using InviteCodeDialog;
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
