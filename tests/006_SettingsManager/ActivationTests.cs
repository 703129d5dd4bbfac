using System.Linq;
using System.Windows.Forms;
using HtkJSeBvm6As3dyZ716;
using NetworkDeviceInfo;
using ResourceStrings;
using Xunit;

namespace Tests.SettingsManager
{
    public class ActivationTests
    {
        static readonly string SettingsKey = StringTable.Get(12332);

        static Control ActivationPage(DeviceInfoForm form)
        {
            TabPage tab = form.Pages.TabPages.Cast<TabPage>().Single(page => page.Text == "Activation");
            form.Pages.SelectedTab = tab;
            Application.DoEvents();
            return tab;
        }

        static T Named<T>(Control parent, string name) where T : Control
        {
            return SiteAndSavedItemsTests.Find<T>(parent, control => control.Name == name);
        }

        [Fact]
        public void AWellFormedKeyIsRefusedAndNothingLicensedIsStored()
        {
            using (var form = new DeviceInfoForm())
            {
                form.Show();
                Control page = ActivationPage(form);
                Named<TextBox>(page, "__txtPasswordArtifacts").Text = "Some User";
                Named<TextBox>(page, "__txtFileNameFilog").Text = "ABCD-EFGH-IJKL-MNOP-QRST-UVWX-YZ12-3456";
                Button activate = Named<Button>(page, "__btnLoad");
                Assert.True(activate.Enabled);
                activate.PerformClick();
                Assert.Equal(StringTable.GetString(179454), Named<Label>(page, "__lblPasswordValidationResult").Text);
            }
            Assert.Null(SettingsStore.GetValue<string>(SettingsKey, "LicenseName", null));
            Assert.Equal(Common.Dispatcher.ResultCode.Invalid, Common.Dispatcher.GetCurrentInfo().Result);
            Assert.False(SettingsStore.hZcwFUwOfS());
        }

        [Fact]
        public void OnlineAMalformedKeyLeavesActivateDisabled()
        {
            using (var form = new DeviceInfoForm())
            {
                form.Show();
                Control page = ActivationPage(form);
                Named<TextBox>(page, "__txtPasswordArtifacts").Text = "user" + StringTable.GetString(2260);
                TextBox key = Named<TextBox>(page, "__txtFileNameFilog");
                key.Text = "ABCD-EFGH";
                Assert.False(Named<Button>(page, "__btnLoad").Enabled);
                Assert.False(Licensing.LicenseValidator.GetInstance().IsKeyWellFormed(key.Text));
                Assert.True(Licensing.LicenseValidator.GetInstance().IsKeyWellFormed("ABCD-EFGH-IJKL-MNOP-QRST-UVWX-YZ12-3456"));
                Assert.False(Licensing.LicenseValidator.GetInstance().IsKeyWellFormed("ABCD-EFGH-IJKL-MNOP-QRST-UVWX-YZ12_3456"));
            }
        }

        [Fact]
        public void TheLicensedFeatureIsUnavailableAndStaysOff()
        {
            SettingsStore.DeleteValue(SettingsKey, "Update");
            using (var form = new DeviceInfoForm())
            {
                form.Show();
                CheckBox enabled = Named<CheckBox>(ActivationPage(form), StringTable.Get(222432));
                Assert.False(enabled.Enabled);
                Assert.False(enabled.Checked);
                form.DisableActionAndApply();
            }
            Assert.Equal(0, SettingsStore.GetValue(SettingsKey, "Update", -1));
        }

        [Fact]
        public void ASignedLicencePayloadIsRefused()
        {
            Assert.Null(Encryption.CipherHelper.DecryptPayload("Some User", System.Convert.ToBase64String(new byte[80])));
        }
    }
}
