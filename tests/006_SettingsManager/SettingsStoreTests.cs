using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using App.Options;
using App.Records;
using Authentication;
using HtkJSeBvm6As3dyZ716;
using NetworkDeviceInfo;
using RegistryWatch;
using ResourceStrings;
using SecureStorage;
using Xunit;

namespace Tests.SettingsManager
{
    public class SettingsStoreTests
    {
        static CheckBox OptionsCheckBox(DeviceInfoForm form)
        {
            return (CheckBox)SiteAndSavedItemsTests.Page<OptionsPanel>(form).Controls[0].Controls[0];
        }

        [Fact]
        public void TheOptionsPageKeepsItsCheckboxAcrossARestart()
        {
            bool chosen;
            using (var form = new DeviceInfoForm())
            {
                form.Show();
                CheckBox box = OptionsCheckBox(form);
                chosen = !box.Checked;
                box.Checked = chosen;
                Assert.True(form.GetBusyState());
                form.DisableActionAndApply();
                Assert.False(form.GetBusyState());
            }
            using (var form = new DeviceInfoForm())
            {
                form.Show();
                Assert.Equal(chosen, OptionsCheckBox(form).Checked);
            }
        }

        [Fact]
        public void OkOnAnotherTabKeepsTheStoredValuesOfAPageNeverShown()
        {
            SettingsStore.SetValue(StringTable.Get(12332), StringTable.Get(60980), 1);
            using (var form = new DeviceInfoForm())
            {
                form.Show();
                Application.DoEvents();
                form.AcceptButton.PerformClick();
            }
            Assert.Equal(1, SettingsStore.GetValue(StringTable.Get(12332), StringTable.Get(60980), 0));
        }

        [Fact]
        public void ARecordReadsBackWithItsKeyFileOnly()
        {
            string dir = Install.TempDir();
            string keyFile = Path.Combine(dir, "converter.exe"), otherKeyFile = Path.Combine(dir, "other.exe");
            File.WriteAllText(keyFile, "converter");
            File.WriteAllText(otherKeyFile, "another converter");
            var record = new MediaRecord { Label = "clip", LocalAddress = "127.0.0.1", StatusText = "done", Result = "ok", WorkName = "job", Length = 1234, Timestamp = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc), OutputPath = "/tmp/out.ts", RemoteAddress = "127.0.0.1", HostAddress = "localhost" };

            string encrypted = record.ToXmlForFile(keyFile);
            Assert.DoesNotContain("clip", encrypted);
            MediaRecord read = MediaRecord.ParseRecordXml(encrypted, keyFile);
            Assert.Equal(("clip", "job", 1234L, record.Timestamp, "/tmp/out.ts"), (read.Label, read.WorkName, read.Length, read.Timestamp, read.OutputPath));

            Assert.ThrowsAny<Exception>(() => MediaRecord.ParseRecordXml(encrypted, otherKeyFile));
        }

        [Fact]
        public void TheTokenIsFetchedAtMostOnceAnHourUnlessForced()
        {
            byte[] stored = Convert.FromBase64String(CipherUtil.EncryptWithDefaultKey("account\ntoken"));
            SettingsStore.SetValue(StringTable.Get(12332), StringTable.Get(117230), stored);
            var cache = new TokenCache();
            int before = TokenService.Requests;

            Assert.True(cache.TryGetToken(false, out string error));
            Assert.True(cache.TryGetToken(false, out error));
            Assert.Equal(before + 1, TokenService.Requests);
            Assert.True(cache.TryGetToken(true, out error));
            Assert.Equal(before + 2, TokenService.Requests);
        }

        [Fact]
        public void TheWatcherReportsAChangedValue()
        {
            string key = @"SOFTWARE\ValnoToTests\" + Guid.NewGuid().ToString("N");
            SettingsStore.SetValue(key, "watched", "before");
            var changes = new List<bool>();
            var watcher = new RegistryValueWatcher(key, new List<string> { "watched" }, 100);
            watcher.ValueChanged += changed => { lock (changes) changes.Add(changed); };

            Assert.True(Install.WaitFor(() => { lock (changes) return changes.Count > 0; }));
            lock (changes) Assert.DoesNotContain(true, changes);
            // Another program changes it.
            string script = Path.Combine(Install.TempDir(), "change.cs");
            File.WriteAllText(script, "using (var k = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@\"" + key + "\")) k.SetValue(\"watched\", \"after\");");
            using (var other = System.Diagnostics.Process.Start("csharp", script))
                other.WaitForExit();
            Assert.True(Install.WaitFor(() => { lock (changes) return changes.Contains(true); }));
        }
    }
}
