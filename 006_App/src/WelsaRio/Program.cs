using System;
using System.ServiceProcess;
using System.Windows.Forms;
using NetworkDeviceInfo;

namespace WelsaRio
{
    /// <summary>
    /// SettingsManager.exe: /start and /stop start or stop the server and exit; anything else
    /// opens the settings window.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length == 1 && (args[0] == "/start" || args[0] == "/stop"))
            {
                using (ServiceController sc = new ServiceController("ValnoTo Server"))
                {
                    if (args[0] == "/start" && sc.Status == ServiceControllerStatus.Stopped)
                        sc.Start();
                    else if (args[0] == "/stop" && sc.Status == ServiceControllerStatus.Running)
                        sc.Stop();
                }
                return;
            }

            Application.EnableVisualStyles();
            Application.Run(new DeviceInfoForm());
        }
    }
}
