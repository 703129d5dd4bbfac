using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using Xunit;

namespace Tests.Surfer
{
    public class SurferTests
    {
        static readonly string Surfer = Path.Combine(Install.Dir, "Surfer.exe");
        static readonly string DataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ValnoTo");

        readonly string dir = Install.TempDir();
        readonly string target;

        public SurferTests()
        {
            target = Path.Combine(dir, "data.txt");
            File.WriteAllText(target, "old");
            if (Directory.Exists(Path.Combine(DataDir, "Surfer")))
                Directory.Delete(Path.Combine(DataDir, "Surfer"), true);
        }

        static string Md5(string file)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes(file))).Replace("-", "").ToLowerInvariant();
        }

        /// <summary>Serves an update of data.txt as file:// URLs; returns the URL of the update XML.</summary>
        string Feed(string minimumVersion = "1.0", string md5 = null, int restart = 0, int kill = 0, string localPath = null)
        {
            string feed = Install.TempDir();
            string source = Path.Combine(feed, "data.txt");
            File.WriteAllText(source, "new content");
            string zip = Path.Combine(feed, "data.zip");
            using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
                archive.CreateEntryFromFile(source, "data.txt");
            string xml = Path.Combine(feed, "update.xml");
            File.WriteAllText(xml, "<updateInfo><notify>0</notify><minimumVersion>" + minimumVersion + "</minimumVersion><file>" +
                "<localPath>" + (localPath ?? target) + "</localPath><url>" + new Uri(zip) + "</url>" +
                "<timestamp>2030-01-01 00:00:00Z</timestamp><md5sum>" + (md5 ?? Md5(source)) + "</md5sum>" +
                "<zipmd5sum>" + Md5(zip) + "</zipmd5sum><restart>" + restart + "</restart><kill>" + kill + "</kill></file></updateInfo>");
            return new Uri(xml).ToString();
        }

        [Fact]
        public void PrepStagesTheUpdateAndUpdateAppliesIt()
        {
            string url = Feed();
            Assert.Equal(1, Install.Run(Surfer, "-prep " + url + " -ver 5.0"));
            Assert.True(File.Exists(Path.Combine(DataDir, "Surfer", "dood")));
            Assert.Equal("old", File.ReadAllText(target));

            Assert.Equal(0, Install.Run(Surfer, "-update"));
            Assert.Equal("new content", File.ReadAllText(target));
            Assert.False(Directory.Exists(Path.Combine(DataDir, "Surfer")));

            // The file now carries the update's time stamp: nothing more to do.
            Assert.Equal(0, Install.Run(Surfer, "-prep " + url));
        }

        [Fact]
        public void APathUnderTheInstallFolderVariableIsWrittenThere()
        {
            string installed = Path.Combine(Install.Dir, "surfer-test.txt");
            try
            {
                Assert.Equal(1, Install.Run(Surfer, "-prep " + Feed(localPath: "%VALNOTO%/surfer-test.txt")));
                Assert.Equal(0, Install.Run(Surfer, "-update"));
                Assert.Equal("new content", File.ReadAllText(installed));
            }
            finally
            {
                File.Delete(installed);
            }
        }

        [Fact]
        public void AWrongChecksumOrAnOlderServerFailsThePrep()
        {
            Assert.Equal(-2, Install.Run(Surfer, "-prep " + Feed(md5: "0123456789abcdef0123456789abcdef")));
            Assert.False(File.Exists(Path.Combine(DataDir, "Surfer", "data.txt")));
            // The stand-in server's file version is 5.0.0.0.
            Assert.Equal(-2, Install.Run(Surfer, "-prep " + Feed(minimumVersion: "6.0")));
            Assert.Equal("old", File.ReadAllText(target));
        }

        [Fact]
        public void UpdateOfTheGivenServerStopsItAppliesAndStartsItAgain()
        {
            try
            {
                Assert.Equal(0, Install.Run(Path.Combine(Install.Dir, "SettingsManager.exe"), "/start"));
                int first = Install.ServerPid();
                Assert.Equal(1, Install.Run(Surfer, "-prep " + Feed(restart: 1)));

                Assert.Equal(0, Install.Run(Surfer, "-update -pid " + first));
                Assert.Equal("new content", File.ReadAllText(target));
                Assert.False(Install.IsRunning(first));
                Assert.NotEqual(first, Install.ServerPid());
                Assert.True(Install.IsRunning(Install.ServerPid()));
            }
            finally
            {
                Install.StopServer();
            }
        }

        [Fact]
        public void TheKillFlagClosesARunningSettingsWindow()
        {
            using (var window = Install.Start(Path.Combine(Install.Dir, "SettingsManager.exe"), ""))
            {
                Assert.Equal(1, Install.Run(Surfer, "-prep " + Feed(kill: 2)));
                Assert.Equal(0, Install.Run(Surfer, "-update"));
                Assert.True(window.WaitForExit(10000));
            }
        }

        [Fact]
        public void RestartLeavesTheServerRunningUnderANewProcess()
        {
            try
            {
                Assert.Equal(0, Install.Run(Surfer, "-restart"));
                int first = Install.ServerPid();
                Assert.Equal(0, Install.Run(Surfer, "-restart"));
                int second = Install.ServerPid();

                Assert.NotEqual(first, second);
                Assert.False(Install.IsRunning(first));
                Assert.True(Install.IsRunning(second));
            }
            finally
            {
                Install.StopServer();
            }
        }
    }
}
