using System.IO;
using Xunit;

namespace Tests.SettingsLauncher
{
    public class LauncherTests
    {
        [Fact]
        public void StartsAndStopsTheServerThroughSettingsManager()
        {
            string launcher = Path.Combine(Install.Dir, "SettingsLauncher.exe");
            try
            {
                Install.StopServer();
                Assert.Equal(0, Install.Run(launcher, "/start"));
                Assert.True(Install.WaitFor(() => Install.ServerPid() != 0 && Install.IsRunning(Install.ServerPid())));
                int pid = Install.ServerPid();

                Assert.Equal(0, Install.Run(launcher, "/stop"));
                Assert.True(Install.WaitFor(() => !Install.IsRunning(pid)));
                Assert.Equal(0, Install.ServerPid());
            }
            finally
            {
                Install.StopServer();
            }
        }

        [Fact]
        public void WithoutSettingsManagerStartsNothingAndEnds()
        {
            Install.StopServer();
            string dir = Install.TempDir();
            string exe = Path.Combine(dir, "SettingsLauncher.exe");
            File.Copy(Path.Combine(Install.Dir, "SettingsLauncher.exe"), exe);

            // Without a display the failure message can't be shown, so the process ends at once.
            using (var p = Install.Start(exe, "/start", display: null))
                Assert.True(p.WaitForExit(60000));
            Assert.Equal(new[] { exe }, Directory.GetFiles(dir));
            Assert.Equal(0, Install.ServerPid());
        }
    }
}
