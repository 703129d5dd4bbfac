using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using Microsoft.CSharp;
using Xunit;

namespace Tests.RenraDex
{
    public class TrayTests
    {
        static readonly string Tray = Path.Combine(Install.Dir, "RenraDex.exe");

        static bool Listening()
        {
            try
            {
                using (var client = new TcpClient())
                    client.Connect("127.0.0.1", 47321);
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        [Fact]
        public void ASecondInstanceWithCloseEndsTheFirst()
        {
            using (var first = Install.Start(Tray, ""))
            {
                try
                {
                    Assert.True(Install.WaitFor(Listening));
                    Assert.Equal(0, Install.Run(Tray, "close"));
                    // The icon goes at once; Mono then waits out the status thread's 30 s pause.
                    Assert.True(first.WaitForExit(60000));
                }
                finally
                {
                    if (!first.HasExited)
                        first.Kill();
                }
            }
        }

        // Runs the tray's own code in an install folder and prints, every tenth of a second, which of the
        // tray's icons it shows; a file "click" clicks the menu item that starts or stops the server.
        const string Harness = @"
using System; using System.Collections; using System.Reflection; using System.Windows.Forms;
static class Harness {
    [STAThread] static void Main() {
        var flags = BindingFlags.NonPublic | BindingFlags.Instance;
        Type type = Type.GetType(""WelsaRio.RenraDex, RenraDex"");
        object tray = Activator.CreateInstance(type, true);
        object sysTray = type.GetField(""systemTray"", flags).GetValue(tray);
        var item = (MenuItem)type.GetField(""serverMenuItem"", flags).GetValue(tray);
        var icon = (NotifyIcon)sysTray.GetType().GetField(""notifyIcon"", flags).GetValue(sysTray);
        var icons = (ArrayList)sysTray.GetType().GetField(""icons"", flags).GetValue(sysTray);
        var timer = new Timer { Interval = 100 };
        timer.Tick += (s, e) => {
            Console.WriteLine(icons.IndexOf(icon.Icon));
            if (System.IO.File.Exists(""click"")) { System.IO.File.Delete(""click""); item.PerformClick(); }
        };
        timer.Start();
        Application.Run();
    }
}";

        [Fact]
        public void TheMenuStartsAndStopsTheServerAndTheIconFollows()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Install.TempDir(), "ValnoTo")).FullName;
            foreach (string file in new[] { "RenraDex.exe", "Stubs.dll", "ValnoToServer.exe", "SettingsManager.exe", "WelroDex.dll" })
                File.Copy(Path.Combine(Install.Dir, file), Path.Combine(dir, file));
            var options = new CompilerParameters(new[] { "System.dll", "System.Drawing.dll", "System.Windows.Forms.dll", Path.Combine(dir, "RenraDex.exe") })
            {
                GenerateExecutable = true,
                OutputAssembly = Path.Combine(dir, "Harness.exe")
            };
            using (var compiler = new CSharpCodeProvider())
                Assert.Empty(compiler.CompileAssemblyFromSource(options, Harness).Errors);

            string shown = null;
            var info = new ProcessStartInfo("mono", "Harness.exe") { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = dir };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var harness = Process.Start(info))
            {
                harness.OutputDataReceived += (s, e) => shown = e.Data;
                harness.BeginOutputReadLine();
                try
                {
                    Install.StopServer();
                    Assert.True(Install.WaitFor(() => shown == "0"));
                    File.WriteAllText(Path.Combine(dir, "click"), "");
                    Assert.True(Install.WaitFor(() => shown == "1"));
                    File.WriteAllText(Path.Combine(dir, "click"), "");
                    Assert.True(Install.WaitFor(() => shown == "0"));
                    Assert.Equal(0, Install.ServerPid());
                }
                finally
                {
                    harness.Kill();
                    Install.StopServer();
                }
            }
        }
    }
}
