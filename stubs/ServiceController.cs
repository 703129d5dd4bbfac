// Stand-in for the Windows service control: System.ServiceProcess.ServiceController throws on Mono.
// The service is the ValnoToServer.exe stand-in program in the install folder (beside this assembly),
// started under Mono; its process id is kept in "<service name>.pid" in the product's data folder.
using System;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Threading;

namespace WelsaRio
{
    public class ServiceController : IDisposable
    {
        static readonly string InstallFolder = Path.GetDirectoryName(typeof(ServiceController).Assembly.Location);

        readonly string pidFile;

        public ServiceController(string name)
        {
            pidFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ValnoTo", name + ".pid");
        }

        /// <summary>Running while the recorded process lives; read afresh on every get.</summary>
        public ServiceControllerStatus Status
        {
            get { return ServerProcess() != null ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped; }
        }

        Process ServerProcess()
        {
            try
            {
                var p = Process.GetProcessById(int.Parse(File.ReadAllText(pidFile).Trim()));
                return p.HasExited ? null : p;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void Refresh()
        {
        }

        public void Start()
        {
            if (Status == ServiceControllerStatus.Running)
                throw new InvalidOperationException("The service is already running.");
            var info = new ProcessStartInfo("mono", "\"" + Path.Combine(InstallFolder, "ValnoToServer.exe") + "\"") { UseShellExecute = false };
            using (var p = Process.Start(info))
                File.WriteAllText(pidFile, p.Id.ToString());
        }

        public void Stop()
        {
            var p = ServerProcess();
            if (p == null)
                throw new InvalidOperationException("The service is not running.");
            p.Kill();
            File.Delete(pidFile);
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus)
        {
            while (Status != desiredStatus)
                Thread.Sleep(250);
        }

        public void Dispose()
        {
        }
    }
}
