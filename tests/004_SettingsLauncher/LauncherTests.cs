using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests.SettingsLauncher
{
    public class LauncherTests
    {
        static string CopyLauncher(string dir)
        {
            string exe = Path.Combine(dir, "SettingsLauncher.exe");
            File.Copy(Path.Combine(Install.Dir, "SettingsLauncher.exe"), exe);
            return exe;
        }

        [Fact]
        public void PassesItsArgumentsToTheSettingsManagerBesideIt()
        {
            string dir = Install.TempDir();
            string exe = CopyLauncher(dir);
            // A stand-in SettingsManager.exe that records its arguments.
            string manager = Path.Combine(dir, "SettingsManager.exe");
            File.WriteAllText(manager, "#!/bin/sh\necho \"$@\" > \"$(dirname \"$0\")/args.txt\"\n");
            Process.Start("chmod", "+x \"" + manager + "\"").WaitForExit();

            Assert.Equal(0, Install.Run(exe, "/page plugins"));

            string recorded = Path.Combine(dir, "args.txt");
            Assert.True(Install.WaitFor(() => File.Exists(recorded) && File.ReadAllText(recorded).Length > 0));
            Assert.Equal("/page plugins", File.ReadAllText(recorded).Trim());
        }

        [Fact]
        public void WithoutSettingsManagerStartsNothingAndEnds()
        {
            string dir = Install.TempDir();
            string exe = CopyLauncher(dir);

            // Without a display the failure message can't be shown, so the process ends at once.
            using (var p = Install.Start(exe, "/start", display: null))
                Assert.True(p.WaitForExit(60000));
            Assert.Equal(new[] { exe }, Directory.GetFiles(dir));
        }
    }
}
