using System;
using System.Diagnostics;
using System.IO;

// The programs share the data folder and the stand-in server: one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>The install folder out/ValnoTo and starting its programs under Mono.</summary>
    static class Install
    {
        public static readonly string Root = FindRoot();
        public static readonly string Dir = Path.Combine(Root, "out", "ValnoTo");

        static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Directory.Build.props")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }

        public static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "valnoto-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Starts exe under mono as a user would (MONO_IOMAP=all); display null drops DISPLAY.</summary>
        public static Process Start(string exe, string args, string display = "keep")
        {
            var info = new ProcessStartInfo("mono", "\"" + exe + "\" " + args)
            {
                UseShellExecute = false,
                WorkingDirectory = Path.GetDirectoryName(exe)
            };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables.Remove("VALNOTO");
            if (display == null)
                info.EnvironmentVariables.Remove("DISPLAY");
            return Process.Start(info);
        }

        /// <summary>Runs exe to its end within the timeout and returns its exit code as the program set it (-2, not 254).</summary>
        public static int Run(string exe, string args, int timeoutMs = 60000, string display = "keep")
        {
            using (var p = Start(exe, args, display))
            {
                if (!p.WaitForExit(timeoutMs))
                {
                    p.Kill();
                    throw new TimeoutException(Path.GetFileName(exe) + " " + args + " did not end");
                }
                return (sbyte)p.ExitCode;
            }
        }

        public static bool IsRunning(int pid)
        {
            return File.Exists("/proc/" + pid + "/stat") && !File.ReadAllText("/proc/" + pid + "/stat").Contains(") Z ");
        }

        static readonly string PidFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ValnoTo", "ValnoTo Server.pid");

        /// <summary>The stand-in server's process id as the service stand-in recorded it, 0 when stopped.</summary>
        public static int ServerPid()
        {
            return File.Exists(PidFile) ? int.Parse(File.ReadAllText(PidFile)) : 0;
        }

        /// <summary>Stops the stand-in server if it runs.</summary>
        public static void StopServer()
        {
            if (ServerPid() == 0)
                return;
            try { Process.GetProcessById(ServerPid()).Kill(); }
            catch (ArgumentException) { }
            File.Delete(PidFile);
        }

        /// <summary>Polls until the condition holds or the timeout passes.</summary>
        public static bool WaitFor(Func<bool> condition, int timeoutMs = 20000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > timeoutMs)
                    return false;
                System.Threading.Thread.Sleep(100);
            }
            return true;
        }
    }
}
