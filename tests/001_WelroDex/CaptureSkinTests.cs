using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using JalreVio;
using Xunit;

namespace Tests.WelroDex
{
    public class CaptureSkinTests
    {
        static T Named<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        /// <summary>Clicks a button as the mouse does (PerformClick skips buttons that can't take the focus).</summary>
        static void Click(Form form, string name)
        {
            typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(Named<RoundButtonSk>(form, name), new object[] { EventArgs.Empty });
        }

        [Fact]
        public void TheUpgradeDialogOpensWithItsTextsAndItsButtonsWork()
        {
            using (var login = new UpgradeDialog(null, UpgradeDialogType.Login))
            {
                login.Show();
                Assert.Equal("Thank you for using DraleDor", Named<SkinnedLabel>(login, "lblTitle").Text);
                Assert.False(Named<SkinnedLabel>(login, "updateErrorLabel").Visible);
                // The login shortcut can't be opened here: the dialog still closes, without an error.
                Click(login, "btnUpgradeNow");
                Assert.False(login.Visible);
            }

            using (var record = new UpgradeDialog(null, UpgradeDialogType.Record))
            {
                record.Show();
                Assert.Equal("Your Jalrevioer is out of date", Named<SkinnedLabel>(record, "lblTitle").Text);
                // It opens the upgrade page (nothing opens web pages here) and stays.
                Click(record, "btnUpgradeNow");
                Assert.True(record.Visible);
            }

            using (var cast = new UpgradeDialog(null, UpgradeDialogType.Cast))
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) => { timer.Stop(); Click(cast, "btnClose"); };
                timer.Start();
                Assert.Equal(DialogResult.Abort, cast.ShowDialog());
            }
        }

        [Fact]
        public void ATimerQueueItemFiresOnceAfterItsDelayAndNotAfterRemove()
        {
            var fired = new List<string>();
            using (var queue = new HashedTimerQueue<string>(TimeSpan.FromMilliseconds(200)))
            {
                queue.Callback += item => { lock (fired) fired.Add(item); };
                queue.Add("kept");
                queue.Add("removed");
                queue.Remove("removed");
                Thread.Sleep(100);
                lock (fired) Assert.Empty(fired);
                Thread.Sleep(600);
                lock (fired) Assert.Equal(new[] { "kept" }, fired);
            }
        }
    }
}
